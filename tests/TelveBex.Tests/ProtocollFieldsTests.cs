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

            Assert.Equal(5, count);
            Assert.Equal(new[]
            {
                GenericConst.FieldDataType.FTYPE_STX,
                GenericConst.FieldDataType.FTYPE_VCMDID_VALUE,
                GenericConst.FieldDataType.FTYPE_EMPTY,
                GenericConst.FieldDataType.FTYPE_VSTRING_VALUE,
                GenericConst.FieldDataType.FTYPE_ETX,
            }, fields.ListFields.Select(f => f.FieldType).ToArray());
            Assert.Equal((ulong)Encoding.ASCII.GetBytes("<abc>").Sum(b => b), fields.ListFields[3].FieldCksum);
        }

        [Fact]
        public void BytesBeforeStxAreNotFields()
        {
            var fields = new ProtocollFields();

            Assert.Equal(0, fields.CreateFields(Encoding.ASCII.GetBytes("<C1><abc>")));
        }
    }
}
