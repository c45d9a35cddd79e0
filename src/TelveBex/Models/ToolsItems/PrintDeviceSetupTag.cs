/*
 * Tool entry for print device setup, configured entirely by its constructor.
 */
using TelveBex.Communication;

namespace TelveBex.Models.ToolsItems
{
    public class PrintDeviceSetupTag : ToolTag
    {
        public PrintDeviceSetupTag() : base()
        {
            ToolNumber = 1u;
            // Tool number 1 is shared with paper characterization, so tool id 4 tells the two
            // apart.
            ToolId = 4u;
            // 5000 ms is a third of the paper characterization limit.
            Timeout = 5000;
        }
    }
}
