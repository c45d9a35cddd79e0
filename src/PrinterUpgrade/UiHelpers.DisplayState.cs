/*
 * Declares display state shared by a helper: one display culture, plus a per-view record holding a
 * list of text boxes and two flags.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;

namespace PrinterUpgrade
{
    internal sealed partial class UiHelpers
    {
        /// <summary>
        /// Static, so every view shares this single culture.
        /// </summary>
        private static CultureInfo culture;

        internal sealed class ViewState
        {
            internal List<TextBox> TextBoxes;
            internal bool FirstFlag;
            internal bool SecondFlag;
        }
    }
}
