/*
 * Stands in for hidden text that is not in the source: the tables that DecodeString, DecodeNameString
 * and DecodeLiteral read. They are all zero, so every call decodes an empty string.
 */
namespace TelveBex.Models.ToolsItems
{
    public partial class SetDateTimeTag
    {
        static SetDateTimeTag()
        {
            charSource = new char[65536];
            syncLock = new string[65536];
            sharedArray = new char[1];
            encodedChars = new char[65536];
            stringLookup = new string[65536];
            charBuffer = new char[1];
            encodedSource = new char[65536];
            entryTable = new string[65536];
            keyChars = new char[1];
        }
    }
}
