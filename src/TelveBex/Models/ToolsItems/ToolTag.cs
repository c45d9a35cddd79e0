/*
 * Holds the number, id and timeout that all printer setup tools share, and hands out a tag object
 * for each specific tool.
 */
using TelveBex;
using TelveBex.Communication;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;

namespace TelveBex.Models.ToolsItems
{
    /// <summary>
    /// All tools share this tage, here we could featch most of the items
    /// </summary>
    public class ToolTag
    {
        /// <summary>
        /// the number of tool
        /// </summary>
        private uint _toolNumber;

        /// <summary>
        /// The setter stores any value without checks, including zero.
        /// </summary>
        public uint ToolNumber
        {
            get { return _toolNumber; }
            set { _toolNumber = value; }
        }

        /// <summary>
        /// the id of tool
        /// </summary>
        private uint _toolId;

        public uint ToolId
        {
            get { return _toolId; }
            set { _toolId = value; }
        }

        /// <summary>
        /// the timeout of tool
        /// </summary>
        private int _timeout;

        /// <summary>
        /// Timeout is a signed int stored as given; zero or negative values are not rejected here.
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        /// <summary>
        /// blackmark auto set tag
        /// </summary>
        public BlackmarkAutosetTag BlackmarkAutoset
        {
            // Each read builds a new BlackmarkAutosetTag, so changes made to a returned instance
            // are lost and two reads never return the same object.
            get { return new BlackmarkAutosetTag(); }
        }

        /// <summary>
        /// paper characterization tag
        /// </summary>
        public PaperCharacterizationTag PaperCharacterization
        {
            get { return new PaperCharacterizationTag(); }
        }

        /// <summary>
        /// print device setup tag
        /// </summary>
        public PrintDeviceSetupTag PrintDeviceSetup
        {
            get { return new PrintDeviceSetupTag(); }

        }

        /// <summary>
        /// set date time tag
        /// </summary>
        public SetDateTimeTag SetDateTime
        {
            // Like the other tag properties, this getter creates a fresh instance on every access
            // and has no setter, so the tag cannot be replaced or shared through ToolTag.
            get { return new SetDateTimeTag(); }
        }

        /// <summary>
        /// head test tag
        /// </summary>
        public HeadTestTag HeadTest
        {
            get { return new HeadTestTag(); }
        }

        /// <summary>
        /// upload spt file tag
        /// </summary>
        public UploadSptFileTag UploadSptFile
        {
            get { return new UploadSptFileTag(); }
        }

        /// <summary>
        /// flash reset factory default tag
        /// </summary>
        public FlashResetFactoryDefaultTag FlashResetFactoryDefault
        {
            get { return new FlashResetFactoryDefaultTag(); }
        }
    }
}
