/*
 * Serializable font-table container holding a start code, cell size, margin and nested lists of
 * bool arrays, with Sign set by the static constructor.
 */
using System;
using System.Collections.Generic;
using static TelveBex.Models.LogoItem;
using TelveBex.Models.ToolsItems;

namespace TelveBex.Views
{
	[Serializable]
	public class ClipboardFontTableCompleteData
	{
		[NonSerialized]
		public static string Sign;

		static ClipboardFontTableCompleteData()
		{
			ClipboardFontTableCompleteData.Sign = SetDateTimeTag.DecodeNameString(7, 782118426, null, typeof(LogoType));
		}

		public int AsciiStart;

		public int SizeX;

		public int SizeY;

		public int DxMargin;

		/// <summary>
		/// Starts as an empty list, so a new instance can be filled without a null check.
		/// </summary>
		public List<List<bool[]>> FontBufferData = new List<List<bool[]>>();
	}
}
