/*
 * Types only used as type arguments of the string decoders.
 */
namespace PrinterUpgrade
{
	internal sealed class VersionHelper { }
	internal sealed class UpgradeHelper { }

	internal sealed partial class PswUpgrader
	{
		public class UpgradeStrings { }
	}
}
