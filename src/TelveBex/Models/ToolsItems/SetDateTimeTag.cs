/*
 * Fixes the command identity and timeout values that every new instance starts with.
 */
namespace TelveBex.Models.ToolsItems
{
    public partial class SetDateTimeTag : ToolTag
    {
        public SetDateTimeTag ()
        {
            ToolNumber = 1U;
            ToolId = 8U;
            Timeout = 5000;
        }
    }
}
