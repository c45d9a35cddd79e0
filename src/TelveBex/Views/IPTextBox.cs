/*
 * Keeps four octet boxes and the two-way bindable Address string in step in both directions. An
 * outside change to Address is split on periods into the boxes, while a user edit rebuilds the
 * dotted string from all four boxes. The _isSettingAddress flag is raised while the boxes are
 * being written, so those writes are not turned back into Address. PreviewKeyDown runs before a
 * box handles a key, so it can drop keys by setting Handled and move focus between boxes, using
 * the order of _blocks. Pastes are cancelled unless the pasted text parses as an integer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelveBex.Views
{
    /// <summary>
    /// 客制化控制輸入IP欄位UI
    /// </summary>
    public partial class IPTextBox : UserControl
    {
        /// <summary>
        /// 數字鍵(0~9與NumPad 0~9)
        /// </summary>
        private static readonly List<Key> NumberPad = new List<Key>
        {
            Key.D0,
            Key.D1,
            Key.D2,
            Key.D3,
            Key.D4,
            Key.D5,
            Key.D6,
            Key.D7,
            Key.D8,
            Key.D9,
            Key.NumPad0,
            Key.NumPad1,
            Key.NumPad2,
            Key.NumPad3,
            Key.NumPad4,
            Key.NumPad5,
            Key.NumPad6,
            Key.NumPad7,
            Key.NumPad8,
            Key.NumPad9
        };

        /// <summary>
        /// 移動右
        /// </summary>
        private static readonly List<Key> AllowRight = new List<Key>
        {
            Key.Right
        };

        /// <summary>
        /// 移動左
        /// </summary>
        private static readonly List<Key> AllowLeft = new List<Key>
        {
            Key.Left
        };

        /// <summary>
        /// 允許按的鍵
        /// </summary>
        private static readonly List<Key> AllowKeys = new List<Key>
        {
            Key.Delete,
            Key.Tab
        };

        /// <summary>
        /// IP位置
        /// </summary>
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            nameof(Address),
            typeof(string),
            typeof(IPTextBox),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(AddressPropertyChanged))
            {
                BindsTwoWayByDefault = true
            });

        /// <summary>
        /// 四個輸入格
        /// </summary>
        private List<TextBox> _blocks;

        /// <summary>
        /// 由address寫入輸入格中
        /// </summary>
        private bool _isSettingAddress;

        public IPTextBox()
        {
            this._blocks = new List<TextBox>();
            this.InitializeComponent();
            // The boxes are added only after InitializeComponent, because the named fields are
            // assigned there. Their order must match the left-to-right layout, since
            // TextBoxMoveToPrevious takes index minus one as the box on the left.
            this._blocks.Add(this.FirstBox);
            this._blocks.Add(this.SecondBox);
            this._blocks.Add(this.ThirdBox);
            this._blocks.Add(this.FourthBox);
        }

        /// <summary>
        /// IP位置
        /// </summary>
        public string Address
        {
            get { return (string)this.GetValue(AddressProperty); }
            set { this.SetValue(AddressProperty, value); }
        }

        /// <summary>
        /// address有變更時
        /// </summary>
        /// <param name="d">UI物件</param>
        /// <param name="e">變更後的值</param>
        private static void AddressPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null Address, which is the default, fails the pattern match, so the boxes keep
            // their current text.
            if (d is IPTextBox && e.NewValue is string text)
            {
                ((IPTextBox)d)._isSettingAddress = true;
                var ipChunk = text.Split('.');
                // Each write can raise TextChanged, and the flag set above makes
                // TextBox_TextChanged skip rebuilding Address while the boxes hold a mix of old
                // and new chunks.
                for (int index = 0; index < ((IPTextBox)d)._blocks.Count; index++)
                {
                    ((IPTextBox)d)._blocks[index].Text = index < ipChunk.Length ? ipChunk[index] : string.Empty;
                }

                ((IPTextBox)d)._isSettingAddress = false;
            }
        }

        /// <summary>
        /// ip位置與鍵盤按下時的前後值
        /// </summary>
        /// <param name="b">ip位置</param>
        /// <param name="c">鍵盤按下時的前後值</param>
        private void TextBoxFilter_PreviewKeyDown(object b, KeyEventArgs c)
        {
            // Handled is true only when the box holds three digits, the caret is at index 3 and
            // nothing is selected. In that case the digit is dropped and GoToTextBox moves focus
            // on. For example, typing 7 in a full "255" box discards the 7 and moves focus to the
            // next box.
            if (NumberPad.Contains(c.Key))
            {
                c.Handled = this.IsTextBoxFull();
                this.GoToTextBox();
            }
            else if (AllowLeft.Contains(c.Key))
            {
                // Left at caret 0 is kept from the box, and JumpLeft moves the caret to the end of
                // the box on the left.
                c.Handled = this.IsCaretAtStart();
                this.JumpLeft();
            }
            else if (AllowRight.Contains(c.Key))
            {
                // Handled is set only when the caret is at index 3, while JumpRight moves on
                // whenever the caret is at the end of the text, whatever its length.
                c.Handled = this.IsCaretAtEnd();
                this.JumpRight();
            }
            else if (c.Key == Key.Back)
            {
                // Backspace is never marked handled here, so the box still deletes as usual. Focus
                // moves left only when the box is empty or the caret is at 0.
                this.GoToPreviousTextBox();
            }
            else if (c.Key == Key.OemPeriod)
            {
                // The period is always swallowed, so it never appears in a box. It moves focus
                // only from a non-empty box with the caret at its end.
                c.Handled = true;
                this.JumpNextOnPeriod();
            }
            else
            {
                // Every other key, such as letters, space and symbols, is dropped unless
                // IsAllowedKey accepts it.
                c.Handled = !this.IsAllowedKey(c);
            }
        }

        /// <summary>
        /// 是否為允許的按鍵
        /// </summary>
        /// <param name="b">值</param>
        /// <returns>允許與否</returns>
        private bool IsAllowedKey(KeyEventArgs b)
        {
            switch (b.Key)
            {
                // Ctrl with C, V, A or X is let through for copy, paste, select-all and cut. The
                // mask test passes whenever Control is held, even with other modifiers down. Text
                // pasted this way is still checked by CanelPasting.
                case Key.C when (b.KeyboardDevice.Modifiers & ModifierKeys.Control) > 0:
                case Key.V when (b.KeyboardDevice.Modifiers & ModifierKeys.Control) > 0:
                case Key.A when (b.KeyboardDevice.Modifiers & ModifierKeys.Control) > 0:
                case Key.X when (b.KeyboardDevice.Modifiers & ModifierKeys.Control) > 0:
                    return true;
                default:
                    return AllowKeys.Contains(b.Key);
            }
        }

        /// <summary>
        /// 目前格已滿(游標在最後且未選取文字)
        /// </summary>
        /// <returns>已滿與否</returns>
        private bool IsTextBoxFull()
        {
            // Each helper reads the keyboard-focused element from this control's focus scope
            // rather than using the event sender. If that element is not a TextBox, the result is
            // null and the helper does nothing.
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            // A box holds at most three digits. The selection test lets a typed digit replace
            // selected text in a full box.
            return currentTextBox != null
                && currentTextBox.Text.Length == 3
                && currentTextBox.CaretIndex == 3
                && currentTextBox.SelectedText.Length == 0;
        }

        /// <summary>
        /// 游標在最左
        /// </summary>
        /// <returns>是否在最左</returns>
        private bool IsCaretAtStart()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            return currentTextBox != null && currentTextBox.CaretIndex == 0;
        }

        /// <summary>
        /// 游標在第三字後
        /// </summary>
        /// <returns>是否在第三字後</returns>
        private bool IsCaretAtEnd()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            return currentTextBox != null && currentTextBox.CaretIndex == 3;
        }

        /// <summary>
        /// 往左
        /// </summary>
        private void JumpLeft()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            this.GoToPreviousWhenCaretAtStart(currentTextBox);
        }

        /// <summary>
        /// 往右
        /// </summary>
        private void JumpRight()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            if (currentTextBox != null && currentTextBox.CaretIndex == currentTextBox.Text.Length)
            {
                this.GoTxtBoxTo(currentTextBox);
            }
        }

        /// <summary>
        /// 按下句點時往下一格
        /// </summary>
        private void JumpNextOnPeriod()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            if (currentTextBox != null
                && currentTextBox.Text.Length > 0
                && currentTextBox.CaretIndex == currentTextBox.Text.Length)
            {
                this.GoTxtBoxTo(currentTextBox);
            }
        }

        /// <summary>
        /// 倒退鍵時往左格
        /// </summary>
        private void GoToPreviousTextBox()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            if (currentTextBox != null
                && (currentTextBox.Text.Length == 0 || currentTextBox.CaretIndex == 0))
            {
                this.TextBoxMoveToPrevious(currentTextBox);
            }
        }

        /// <summary>
        /// 滿格時往下一格
        /// </summary>
        private void GoToTextBox()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            if (currentTextBox != null
                && currentTextBox.Text.Length == 3
                && currentTextBox.CaretIndex == 3)
            {
                // Together with GoToNextWhenNothingSelected, this repeats the three tests of
                // IsTextBoxFull before calling GoTxtBoxTo.
                this.GoToNextWhenNothingSelected(currentTextBox);
            }
        }

        /// <summary>
        /// 指定格內
        /// </summary>
        /// <param name="b">指定格</param>
        private void GoToNextWhenNothingSelected(TextBox b)
        {
            if (b?.SelectedText.Length == 0)
            {
                this.GoTxtBoxTo(b);
            }
        }

        /// <summary>
        /// 往指定格
        /// </summary>
        /// <param name="b">指定格</param>
        private void GoToPreviousWhenCaretAtStart(TextBox b)
        {
            if (b?.CaretIndex == 0)
            {
                this.TextBoxMoveToPrevious(b);
            }
        }

        /// <summary>
        /// 文字有變更時
        /// </summary>
        /// <param name="b">UI物件</param>
        /// <param name="c">變更的文字屬性</param>
        private void TextBox_TextChanged(object b, TextChangedEventArgs c)
        {
            if (!this._isSettingAddress)
            {
                TextBox currentTextBox;
                // Every user edit rebuilds the full dotted string, even when it is partial. For
                // example, boxes "192", "168", "" and "1" give "192.168..1".
                this.Address = $"{this.FirstBox.Text}.{this.SecondBox.Text}.{this.ThirdBox.Text}.{this.FourthBox.Text}";

                ////滿格者自動往下
                currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
                // Once a third digit is typed with the caret at the end, GetTextChar and
                // GetCurrentCharLenght move focus on. For example, typing 1, 9, 2 moves to the
                // next box right after the 2.
                this.GetTextChar(currentTextBox);
            }
        }

        /// <summary>
        /// 左格
        /// </summary>
        private void TextBoxMoveToPrevious(TextBox b)
        {
            // The first box has no left neighbour, so focus stays where it is.
            if (ReferenceEquals(b, this.FirstBox))
            {
                return;
            }

            // The index is found before focus moves, so it still refers to the box being left.
            int index = this._blocks.FindIndex(txtBox => ReferenceEquals(txtBox, b)) - 1;
            b.SelectionLength = 0;
            b.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            // The caret is placed after the last character of the box on the left, so editing
            // continues at its end. For example, Backspace at the start of SecondBox puts the
            // caret after the last digit of FirstBox.
            this._blocks[index].CaretIndex = this._blocks[index].Text.Length;
        }

        /// <summary>
        /// 右格
        /// </summary>
        private void GoTxtBoxTo(TextBox b)
        {
            // The selection is cleared in every box except the fourth, so no highlight stays
            // behind in the box being left.
            if (!ReferenceEquals(b, this.FourthBox))
            {
                b.SelectionLength = 0;
            }

            // Focus moves to the next element in tab order, which from FourthBox is whatever
            // follows this control.
            b.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        /// <summary>
        /// 文字長度
        /// </summary>
        /// <param name="b">UI物件</param>
        private void GetTextChar(TextBox b)
        {
            if (b?.Text.Length == 3)
            {
                this.GetCurrentCharLenght(b);
            }
        }

        /// <summary>
        /// 文字長度
        /// </summary>
        private void GetCurrentCharLenght(TextBox b)
        {
            if (b?.CaretIndex == 3)
            {
                this.GoTxtBoxTo(b);
            }
        }

        /// <summary>
        /// 貼上文字
        /// </summary>
        /// <param name="b">物件</param>
        /// <param name="c">貼上範圍前後值</param>
        private void CanelPasting(object b, DataObjectPastingEventArgs c)
        {
            // The true argument also accepts data that can be converted to Unicode text. Pastes
            // with no such text, such as files or images, are always cancelled.
            if (c.DataObject.GetDataPresent(System.Windows.DataFormats.UnicodeText, true))
            {
                var value = c.DataObject.GetData(System.Windows.DataFormats.UnicodeText) as string;
                // The text must parse as a whole int. For example, "123" is accepted, while
                // "192.168" is cancelled because the period makes TryParse fail.
                if (!int.TryParse(value, out _))
                {
                    c.CancelCommand();
                    return;
                }
            }
            else
            {
                c.CancelCommand();
            }
        }

        public class TextBoxMatcher { }
    }
}
