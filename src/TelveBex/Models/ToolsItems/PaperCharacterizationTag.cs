/*
 * Tool entry for paper characterization; its constructor fixes the tool number, tool id and
 * timeout.
 */
using TelveBex.Communication;

namespace TelveBex.Models.ToolsItems
{
    public class PaperCharacterizationTag : ToolTag
    {
        /// <summary>
        /// The base constructor runs first, so these assignments override any defaults ToolTag
        /// sets.
        /// </summary>
        public PaperCharacterizationTag() : base()
        {
            ToolNumber = 1u;
            ToolId = 2u;
            // 15000 ms gives the 15-second limit.
            Timeout = 15000;
        }
    }
}
