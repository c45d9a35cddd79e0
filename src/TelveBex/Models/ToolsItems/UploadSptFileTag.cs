/*
 * Sets up the settings-file upload as tool 1, id 32, with a 5000 ms timeout.
 */
using System.Windows;

namespace TelveBex.Models.ToolsItems
{
	public class UploadSptFileTag : ToolTag
	{
		public UploadSptFileTag()
		{
			base.ToolNumber = 1u;
			base.ToolId = 32u;
			base.Timeout = 5000;
		}
	}
}
