/*
 * Sets up the print-head test as tool 1, id 16, with a 120000 ms (two-minute) timeout.
 */
using System.Windows;

namespace TelveBex.Models.ToolsItems
{
	public class HeadTestTag : ToolTag
	{
		public HeadTestTag()
		{
			base.ToolNumber = 1u;
			base.ToolId = 16u;
			base.Timeout = 120000;
		}
	}
}
