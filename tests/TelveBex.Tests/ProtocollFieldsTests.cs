/*
 * Checks ProtocollFields parsing in two ways. CreateFields splits an STX-to-ETX reply into typed
 * fields with checksums, and ExtractIDInfo_TypeList walks a field list by a ref index to build a
 * list setup item. Reply wraps an ASCII field string between the bytes 0x02 and 0x03.
 */
using System.Linq;
using System.Text;
using TelveBex;
using TelveBex.Models;
using Xunit;

namespace TelveBex.Tests
{
    public class ProtocollFieldsTests
    {
        static byte[] Reply(string fields)
        {
            return new byte[] { 0x02 }.Concat(Encoding.ASCII.GetBytes(fields)).Concat(new byte[] { 0x03 }).ToArray();
        }

        [Fact]
        public void ReplyIsSplitIntoItsFields()
        {
            var fields = new ProtocollFields();

            int count = fields.CreateFields(Reply("<C1><><abc>"));

            // "<C1><><abc>" gives five fields: STX, the command id, an empty field, a string and
            // ETX.
            Assert.Equal(5, count);
            Assert.Equal(new[]
            {
                GenericConst.FieldDataType.FTYPE_STX,
                GenericConst.FieldDataType.FTYPE_VCMDID_VALUE,
                GenericConst.FieldDataType.FTYPE_EMPTY,
                GenericConst.FieldDataType.FTYPE_VSTRING_VALUE,
                GenericConst.FieldDataType.FTYPE_ETX,
            }, fields.ListFields.Select(f => f.FieldType).ToArray());
            // A field's checksum is the byte sum of its text, angle brackets included.
            Assert.Equal((ulong)Encoding.ASCII.GetBytes("<abc>").Sum(b => b), fields.ListFields[3].FieldCksum);
        }

        [Fact]
        public void HexFieldGivesTheSameIntegerAndFloat()
        {
            var fields = new ProtocollFields();

            fields.CreateFields(Reply("<C1><0x1F>"));

            // "0x1F" is read as hex, giving 31 both as an integer and as a float.
            Assert.Equal(31, fields.ListFields[2].FieldValueInt);
            Assert.Equal(31f, fields.ListFields[2].FieldValueFloat);
        }

        [Fact]
        public void BytesBeforeStxAreNotFields()
        {
            var fields = new ProtocollFields();

            // Without a leading STX byte nothing is parsed, so the count is 0.
            Assert.Equal(0, fields.CreateFields(Encoding.ASCII.GetBytes("<C1><abc>")));
        }
        /// <summary>
        /// Every field built here has checksum 1, so after extraction the checksum total equals the
        /// number of fields consumed.
        /// </summary>
        static ProtocollFieldInfo Field(GenericConst.FieldDataType type, string text = null, int value = 0)
        {
            return new ProtocollFieldInfo { FieldType = type, FieldValueStr = text, FieldValueInt = value, FieldCksum = 1 };
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ListItemParsesWithOrWithoutAdditionalDescription(bool withAdditional)
        {
            var S = GenericConst.FieldDataType.FTYPE_STRING_VALUE;
            var I = GenericConst.FieldDataType.FTYPE_VINT_VALUE;
            var fields = new ProtocollFields();
            fields.ListFields.Add(Field(S, "Speed"));
            // This integer is 1 when an extra description string follows and 0 when none does.
            fields.ListFields.Add(Field(I, value: withAdditional ? 1 : 0));
            if (withAdditional)
                fields.ListFields.Add(Field(S, "mm/s"));
            fields.ListFields.AddRange(new[] { Field(I, value: 3), Field(I, value: 4), Field(I, value: 5), Field(I, value: 2), Field(S, "slow"), Field(S, "fast") });
            int index = 0;
            ulong checksum = 0, systemErrors = 0, valueErrors = 0;

            // Index and checksum advance by ref. Index reaching ListFields.Count shows that every
            // field was consumed in both layouts.
            var item = (SetupItemTypeList)fields.ExtractIDInfo_TypeList(ref index, ref checksum, ref systemErrors, ref valueErrors, null);

            Assert.Equal("Speed", item.Description);
            Assert.Equal(fields.ListFields.Count, index);
            Assert.Equal((ulong)fields.ListFields.Count, checksum);
            // CurrentValue is the 4 taken from the second integer after the description fields.
            Assert.Equal(4, item.CurrentValue);
        }
    }
}
