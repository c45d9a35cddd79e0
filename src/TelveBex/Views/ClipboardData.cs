/*
 * Serializable container for an image's width, height and raw byte buffer; the static constructor
 * fills Sign once.
 */
using System;
using TelveBex.Upgrade;
using TelveBex.Models.ToolsItems;

namespace TelveBex.Views
{
	[Serializable]
	public class ClipboardData
	{
		[NonSerialized]
		public static string Sign;

		static ClipboardData()
		{
			ClipboardData.Sign = SetDateTimeTag.DecodeNameString(1, 782118892, null, typeof(UpgradePrinter));
		}

		public int Width;

		public int Height;

		public byte[] bBufferData;
	}
}
