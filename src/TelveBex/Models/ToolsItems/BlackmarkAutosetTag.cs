/*
 * Gives the black-mark autoset tool its fixed number, identifier and timeout when constructed.
 */

namespace TelveBex.Models.ToolsItems
{
    public partial class BlackmarkAutosetTag : ToolTag
    {
        public BlackmarkAutosetTag()
        {
            ToolNumber = 1;
            ToolId = 1;
            // In milliseconds: 20000 ms is twenty seconds.
            Timeout = 20000;
        }
    }
}
