/*
 * Shows a font's glyphs as a 16-column grid on a canvas, lets the user pick one by clicking, and
 * copies that glyph or the whole table to the clipboard. SetFont stores the FontData,
 * UpdateCharsMap builds one CfnFontItem per code into charsItemsColl, and UpdateCharMap redraws
 * the canvas from that list only. A click hit-tests the list, SelectCharItem records lastSel and
 * the highlight selBox, and the canvas is redrawn. The copy commands read lastSel and fontData as
 * those earlier steps left them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using TelveBex.Models;
using TelveBex.Tools;
using Custom.Tools;
using TelveBex.Views;

namespace TelveBex.Windows
{
	public partial class CfnFont : Window
	{
		/// <summary>
		/// Read and write the native window's style bits; the Loaded handler uses them with
		/// GWL_STYLE.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
		private static extern int GetWindowLong(System.IntPtr hWnd, int nIndex);
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong);

		private const int GWL_STYLE = -16;
		/// <summary>
		/// The style bit that gives the title bar its system menu and close button.
		/// </summary>
		private const int WS_SYSMENU = 0x80000;

		#region Fields

		/// <summary>
		/// Null until SetFont; both map-building methods return early while it is null.
		/// </summary>
		FontData fontData;
		/// <summary>
		/// Item of the last click on a real glyph; Button_Save_Clicked copies its mask.
		/// </summary>
		CfnFontItem lastSel = null;
		Rectangle selBox = null;
		/// <summary>
		/// Highest column and row index reached; reset only when UpdateCharsMap is asked to start
		/// over.
		/// </summary>
		int maxX = 0;
		int maxY = 0;
		/// <summary>
		/// Right and bottom pixel edge of the filled grid, used as the canvas size; like maxX and
		/// maxY these only grow until reset.
		/// </summary>
		int minX = 0;
		int minY = 0;
		/// <summary>
		/// Set by UpdateCharsMap to the list index i of the first real glyph, and selected
		/// after a forced rebuild.
		/// </summary>
		int selIndex = -1;

		public delegate void PrintFontDelegate();
		public PrintFontDelegate PrintFontDelegateCallback;
		List<CfnFontItem> charsItemsColl = new List<CfnFontItem>();
		public List<CfnFontItem> CharsItemsColl
		{
			get { return charsItemsColl; }
			set { charsItemsColl = value; }
		}
		Point currentSelGridPosition = new Point(0, 0);
		public Point CurrentSelGridPosition
		{
			get { return currentSelGridPosition; }
			set { currentSelGridPosition = value; }
		}

		#endregion //Fields

		#region Constructors

		public CfnFont()
		{
			this.InitializeComponent();
			this.Icon = IconManager.GetIcon();
		}

		#endregion //Constructors

		/// <summary>
		/// Hides the system menu, has App.EnableMainUI run with true when the window closes, and
		/// draws whatever map already exists.
		/// </summary>
		void CfnFont_Loaded(object sender, RoutedEventArgs e)
		{
			var hwnd = new WindowInteropHelper(this).Handle;
			SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(new WindowInteropHelper(this).Handle, GWL_STYLE) & ~WS_SYSMENU);
			this.Closing += delegate (object sender2, CancelEventArgs e2)
			{
				App.EnableMainUI(e2, true);
			};
			GenericFunctions.SetRenderMode(this);
			UpdateCharMap();
		}

		/// <summary>
		/// With bForceFirst the extents and selection start over before the rebuild; without it the
		/// old selBox and extents stay, so the grid never shrinks. The map is rebuilt before
		/// redrawing because UpdateCharMap only draws what charsItemsColl holds.
		/// </summary>
		public void SetFont(FontData _fntData, bool bForceFirst)
		{
			fontData = _fntData;

			if (bForceFirst)
			{
				UpdateCharsMap(true);

				if (selIndex != -1)
					SelectCharItem(selIndex);
			}
			else
				UpdateCharsMap(false);

			UpdateCharMap();

			this.fontInfoLabel.Content = fontData.FontInfoString.Remove(fontData.FontInfoString.Length - 2);
		}
		
		/// <summary>
		/// Makes one item per code from 0 to end, so codes below start still take a cell; those get
		/// a shared white bitmap, a null Tag and ichar -1, which keeps them unselectable. Real
		/// glyphs read charData at i - start.
		/// </summary>
		void UpdateCharsMap(bool chkFirst)
		{
			string tips = null;

			if (chkFirst)
			{
				selIndex = -1;
				selBox = null;
				maxX = 0;
				maxY = 0;
				minX = 0;
				minY = 0;
			}

			CharsItemsColl.Clear();

			lastSel = null;

			if (fontData == null) return;

			System.Drawing.Bitmap cloneChar = new System.Drawing.Bitmap(fontData.SizeX, fontData.SizeY);
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(cloneChar))
			using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.White))
			{
				g.FillRectangle(brush, 0, 0, fontData.SizeX, fontData.SizeY);
			}
			BitmapSource nullBitMap = GenericFunctions.ToBitmapSource(cloneChar);
			cloneChar.Dispose();

			int start = 0;
			int end = 0;
			// Normal and rotated fonts use the ASCII range, FONTTYPE_CHINA the char range; any
			// other type leaves both at 0, giving one cell for charData[0].
			if (fontData.FontType == FontData.FONTTYPE_NORMAL || fontData.FontType == FontData.FONTTYPE_ROT90CW)
			{
				start = fontData.AsciiStart;
				end = fontData.AsciiEnd;
			}
			else if (fontData.FontType == FontData.FONTTYPE_CHINA)
			{
				start = fontData.CharStart;
				end = fontData.CharEnd;
			}

			for (int i = 0; i <= end; i++)
			{
				CfnFontItem item = new CfnFontItem();
				item.Image = new Image();

				if (i >= start)
				{
					if (selIndex == -1)
						selIndex = i;

					item.Image.Source = fontData.charData[(i - start)].GetBitmapUnsafe();
					RenderOptions.SetBitmapScalingMode(item.Image, BitmapScalingMode.NearestNeighbor);
					RenderOptions.SetEdgeMode(item.Image, EdgeMode.Aliased);

					// China glyphs get no code label, so their tooltip text stays null.
					if (fontData.FontType != FontData.FONTTYPE_CHINA)
						tips = string.Format("ASCII {0} (0x{1:X2})", i, i);

					item.FontBuffer = fontData.charData[(i - start)].GetFontMask();
					item.ToolTipsObj = new UICharTooltip((BitmapSource)item.Image.Source, tips);
					item.Tag = (i - start).ToString();
					item.ichar = i - start;
				}
				else
				{
					item.Image.Source = nullBitMap;
					item.ToolTipsObj = null;
					item.Tag = null;
					item.ichar = -1;
				}

				item.Image.ToolTip = item.ToolTipsObj;

				item.Size = new Size(fontData.SizeX, fontData.SizeY);
				// The cell follows the list count: column = count % 16, row = count / 16. With 8
				// by 16 cells, item 35 is column 3, row 2, at (24, 32).
				item.Position = new Point(this.charsItemsColl.Count % 16 * fontData.SizeX, this.charsItemsColl.Count / 16 * fontData.SizeY);
				item.GridPosition = new Point(charsItemsColl.Count % 16, charsItemsColl.Count / 16);
				Canvas.SetLeft(item.Image, item.Position.X);
				Canvas.SetTop(item.Image, item.Position.Y);

				// Item 35 above pushes minX to at least 32 and minY to at least 48.
				if (minX < (this.charsItemsColl.Count % 16 + 1) * fontData.SizeX)
					minX = (this.charsItemsColl.Count % 16 + 1) * fontData.SizeX;
				if (minY < (this.charsItemsColl.Count / 16 + 1) * fontData.SizeY)
					minY = (this.charsItemsColl.Count / 16 + 1) * fontData.SizeY;
				if (maxX < this.charsItemsColl.Count % 16)
					maxX = this.charsItemsColl.Count % 16;
				if (maxY < this.charsItemsColl.Count / 16)
					maxY = this.charsItemsColl.Count / 16;

				this.charsItemsColl.Add(item);
			}
		}

		/// <summary>
		/// Adds the images of items start to end - 1 and a faint gray outline for each, placed by
		/// Margin at the item's position.
		/// </summary>
		void DrawSelBox(int start, int end)
		{
			for (int i = start; i < end; i++)
			{
				charCanvas.Children.Add(this.charsItemsColl[i].Image);

				Rectangle selectBox = new Rectangle();
				selectBox.Margin = new Thickness(this.charsItemsColl[i].Position.X, this.charsItemsColl[i].Position.Y, 0, 0);
				selectBox.HorizontalAlignment = HorizontalAlignment.Left;
				selectBox.VerticalAlignment = VerticalAlignment.Top;
				selectBox.Height = this.charsItemsColl[i].Size.Height;
				selectBox.Width = this.charsItemsColl[i].Size.Width;
				selectBox.StrokeThickness = 1;
				selectBox.Opacity = 0.3;
				selectBox.Stroke = Brushes.Gray;

				lock (charCanvas)
				{
					charCanvas.Children.Add(selectBox);
				}
			}
		}

		void UpdateCharMap()
		{
			Stopwatch sw = new Stopwatch();
			Brush penBrush = Brushes.Black;
			Brush selPenBrush = Brushes.Blue;

			if (this.fontData == null) return;

			// Clearing first matters: the same images are re-added each redraw and a WPF element
			// can have only one parent.
			charCanvas.Children.Clear();

			sw.Start();
			DrawSelBox(0, charsItemsColl.Count);
			sw.Stop();

			// Added after the grid so the highlight draws above it.
			if (selBox != null)
			{
				selBox.Opacity = 0.5;
				selBox.Fill = selPenBrush;
				selBox.StrokeDashCap = PenLineCap.Round;
				selBox.Stroke = penBrush;
				selBox.StrokeThickness = 2;
				charCanvas.Children.Add(selBox);
			}
			// A Canvas does not size itself to its children, so the ScrollViewer only scrolls once
			// these are set.
			charCanvas.Width = minX;
			charCanvas.Height = minY;
		}

		/// <summary>
		/// Linear hit test: a click at (27, 40) with 8 by 16 cells hits item 35. A click outside
		/// every cell leaves sel at -1, which SelectCharItem ignores.
		/// </summary>
		private void CharsCanvasWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Point Mouse = e.GetPosition(charCanvas);
			int x = (int)Mouse.X;
			int y = (int)Mouse.Y;
			int sel = -1;

			for (int i = 0; i < charsItemsColl.Count; i++)
			{
				if ((x >= charsItemsColl[i].Position.X) && (x < (charsItemsColl[i].Position.X + charsItemsColl[i].Size.Width)))
				{
					if ((y >= charsItemsColl[i].Position.Y) && (y < (charsItemsColl[i].Position.Y + charsItemsColl[i].Size.Height)))
					{
						sel = i;
						break;
					}
				}
			}

			SelectCharItem(sel);

			UpdateCharMap();
		}

		/// <summary>
		/// Only cells with a Tag, that is real glyphs, change the selection; blank cells and -1
		/// keep the previous selBox and lastSel.
		/// </summary>
		void SelectCharItem(int index)
		{
			if (index == -1) return;

			if (this.charsItemsColl[index].Tag != null)
			{
				selBox = new Rectangle();
				selBox.HorizontalAlignment = HorizontalAlignment.Left;
				selBox.VerticalAlignment = VerticalAlignment.Top;
				selBox.Margin = new Thickness(this.charsItemsColl[index].Position.X, this.charsItemsColl[index].Position.Y, 0, 0);
				selBox.Width = this.charsItemsColl[index].Size.Width;
				selBox.Height = this.charsItemsColl[index].Size.Height;

				selBox.ToolTip = this.charsItemsColl[index].ToolTipsObj;

				CurrentSelGridPosition = new Point(this.charsItemsColl[index].GridPosition.X, this.charsItemsColl[index].GridPosition.Y);
				
				lastSel = this.charsItemsColl[index];
			}
		}

		private void MenuItem_Copy_Click(object sender, RoutedEventArgs e)
		{
			// These strings must match the Tags of the menu items in the XAML.
			MenuItem menuItem = (MenuItem)e.Source;

			if ((string)menuItem.Tag == "CopyChar")
				Button_Save_Clicked(sender, e);
			else if ((string)menuItem.Tag == "CopyFontTable")
				Button_Save_ClickedF(sender, e);
		}

		/// <summary>
		/// Finds the bounding box of set pixels, then writes it row by row, one byte per pixel.
		/// Pixels set at x 2 to 5 and y 3 to 10 give Width 4, Height 8 and 32 bytes. An all-clear
		/// mask leaves the bounds inverted, so Width and Height become 1 - size and no bytes are
		/// written.
		/// </summary>
		private void Button_Save_Clicked(object sender, RoutedEventArgs e)
		{
			if (lastSel == null) return;

			bool[,] fontBuffer = lastSel.FontBuffer;
			int sizeX = (int)(lastSel.Size.Width);
			int sizeY = (int)(lastSel.Size.Height);
			// Bounds start inverted so the first set pixel sets them; these locals hide the fields
			// of the same names.
			int minX = sizeX;
			int minY = sizeY;
			int maxX = 0;
			int maxY = 0;

			for (int x = 0; x < sizeX; x++)
				for (int y = 0; y < sizeY; y++)
				{
					if (fontBuffer[x, y] == true)
					{
						if (minX > x)
							minX = x;
						if (minY > y)
							minY = y;
						if (maxX < x)
							maxX = x;
						if (maxY < y)
							maxY = y;
					}
				}
			ClipboardData clipboardData = new ClipboardData();
			clipboardData.Width = maxX - minX + 1;
			clipboardData.Height = maxY - minY + 1;

			List<byte> tmpData = new List<byte>();

			for (int y = minY; y <= maxY; y++)
			{
				for (int x = minX; x <= maxX; x++)
				{
					if (fontBuffer[x, y] != false)
					{
						tmpData.Add(0x30);
					}
					else
					{
						tmpData.Add(0x31);
					}
				}
			}
			clipboardData.bBufferData = tmpData.ToArray();
			Clipboard.Clear();
			Clipboard.SetData(ClipboardData.Sign, clipboardData);
		}

		/// <summary>
		/// Stores every glyph mask plus AsciiStart, sizes and DxMargin, then serializes,
		/// length-prefixes, pads and protects the buffer.
		/// </summary>
		private void Button_Save_ClickedF(object sender, RoutedEventArgs e)
		{
			ClipboardFontTableCompleteData fontTableData = new ClipboardFontTableCompleteData();
			int i;

			for (i = 0; i < this.fontData.charData.Count; i++)
				fontTableData.FontBufferData.Add(this.fontData.charData[i].GetFontMaskList());

			fontTableData.AsciiStart = this.fontData.AsciiStart;
			fontTableData.SizeX = this.fontData.SizeX;
			fontTableData.SizeY = this.fontData.SizeY;
			fontTableData.DxMargin = this.fontData.DxMargin;

			List<byte> fullData = new List<byte>();
			fullData.AddRange(GenericFunctions.SerializeToBinary<ClipboardFontTableCompleteData>(fontTableData));

			// Four inserts at index 0, highest byte first, leave the payload length little-endian
			// in front, so a reader can tell payload from zero padding.
			int tmplen = fullData.Count;
			fullData.Insert(0, (byte)((tmplen >> 24) & 0xFF));
			fullData.Insert(0, (byte)((tmplen >> 16) & 0xFF));
			fullData.Insert(0, (byte)((tmplen >> 8) & 0xFF));
			fullData.Insert(0, (byte)((tmplen) & 0xFF));

			// ProtectedMemory.Protect needs a multiple of 16 bytes: a 250-byte payload plus the
			// prefix is 254, padded to 256.
			while ((fullData.Count % 16) != 0)
				fullData.Add(0x00);

			byte[] encBuf = new byte[fullData.Count];
			Array.Copy(fullData.ToArray(), encBuf, fullData.Count);

			// Encrypts encBuf in place; with SameProcess scope only this process can unprotect it.
			ProtectedMemory.Protect(encBuf, MemoryProtectionScope.SameProcess);

			Clipboard.Clear();
			Clipboard.SetData(ClipboardFontTableCompleteData.Sign, encBuf);
		}
	}
}
