/*
 * Sets up the factory-default reset as tool 1, id 64, with the same 5000 ms timeout as the upload.
 */
using System.Windows;

namespace TelveBex.Models.ToolsItems
{
	public class FlashResetFactoryDefaultTag : ToolTag
	{
		public FlashResetFactoryDefaultTag()
		{
			base.ToolNumber = 1u;
			base.ToolId = 64u;
			base.Timeout = 5000;
		}
	}
}
