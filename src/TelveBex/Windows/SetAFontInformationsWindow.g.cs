using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using System.Windows.Shell;
using TelveBex.Models;
using TelveBex.Tools;


namespace TelveBex.Windows {
    /// <summary>
    /// SetAFontInformationsWindow
    /// </summary>
    public partial class SetAFontInformationsWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        private bool supportLongFileName;
        private bool showFilename;
        private bool showId;
        private string[] currentFilenames;
        private ulong[] currentIds;
        private string initialFilename;
        private ulong initialId;
        private AFontsItem.AFontsStorage initialStorage;
        private string fontFilename;
        private ulong fontId;
        private AFontsItem.AFontsStorage fontStorage;
        
        
        public string FontFilename {
            get {
                return fontFilename;
            }
            set {
                fontFilename = value;
            }
        }
        
        public ulong FontID {
            get {
                return fontId;
            }
            set {
                fontId = value;
            }
        }
        
        public AFontsItem.AFontsStorage FontStorage {
            get {
                return fontStorage;
            }
            set {
                fontStorage = value;
            }
        }
        
        public SetAFontInformationsWindow(AFontsItem afi, string[] _strlistFilenameCurrent, ulong[] _ullistIDCurrent, bool bSupportExternalStorege, bool _bSupportLongFileName, bool _bShowFilename, bool _bShowID) {
            fontFilename = "<unreadable>";
            InitializeComponent();
            this.Icon = IconManager.GetIcon();
            this.Owner = System.Windows.Application.Current.MainWindow;
            currentFilenames = _strlistFilenameCurrent;
            currentIds = _ullistIDCurrent;
            initialFilename = afi.Filename;
            initialId = afi.FontId;
            initialStorage = afi.Storage;
            supportLongFileName = _bSupportLongFileName;
            showFilename = _bShowFilename;
            showId = _bShowID;
            filenameTextBox.Text = initialFilename;
            idTextBox.Text = initialId.ToString();
            storageComboBox.Items.Add("<unreadable>");
            storageComboBox.Items.Add("<unreadable>");
            if (!showFilename) {
                GridLength filenameRowHeight = mainGrid.RowDefinitions[1].Height;
                mainGrid.RowDefinitions[1].Height = new GridLength(0d);
                this.Height -= filenameRowHeight.Value;
            }
            if (!showId) {
                GridLength idRowHeight = mainGrid.RowDefinitions[2].Height;
                mainGrid.RowDefinitions[2].Height = new GridLength(0d);
                this.Height -= idRowHeight.Value;
            }
            if (!bSupportExternalStorege) {
                storageComboBox.SelectedIndex = 0;
                GridLength storageRowHeight = mainGrid.RowDefinitions[3].Height;
                mainGrid.RowDefinitions[3].Height = new GridLength(0d);
                this.Height -= storageRowHeight.Value;
                return;
            }
            if (initialStorage == AFontsItem.AFontsStorage.INTERNAL) {
                storageComboBox.SelectedIndex = 0;
                return;
            }
            storageComboBox.SelectedIndex = 1;
        }
        
        public bool ValidateData(bool gestOkButton) {
            bool valid = true;
            try {
                fontFilename = filenameTextBox.Text;
                fontId = (uint)int.Parse(idTextBox.Text);
                fontStorage = (AFontsItem.AFontsStorage)storageComboBox.SelectedIndex;
            } catch (Exception) {
                valid = false;
            }
            
            if (valid && showFilename) {
                if (!supportLongFileName && fontFilename.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0 && System.IO.Path.GetFileNameWithoutExtension(fontFilename).Length > 8) {
                    valid = false;
                }
                if (fontFilename.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0) {
                    valid = false;
                }
            }
            
            if (valid && showFilename) {
                string allowedChars = "<unreadable>";
                string name = fontFilename;
                for (int i = 0; i < name.Length; i++) {
                    char ch = name[i];
                    if (!allowedChars.Contains(ch.ToString())) {
                        valid = false;
                        break;
                    }
                }
            }
            
            if (valid && showFilename) {
                for (int i = 0; i < currentFilenames.Length; i++) {
                    if (string.Compare(fontFilename.ToUpper(), currentFilenames[i].ToUpper()) == 0) {
                        valid = false;
                        break;
                    }
                }
            }
            
            if (valid && showId) {
                if (!GenericFunctions.IsaNumericField(Encoding.ASCII.GetBytes(idTextBox.Text))) {
                    valid = false;
                }
                for (int i = 0; i < currentIds.Length; i++) {
                    if (currentIds[i] == fontId) {
                        valid = false;
                        break;
                    }
                }
            }
            
            if (okButton != null && gestOkButton) {
                okButton.IsEnabled = valid;
            }
            return valid;
        }
        
        private void SetButton_Click(object sender, RoutedEventArgs e) {
            if (ValidateData(false)) {
                DialogResult = true;
                Close();
            }
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            GenericFunctions.SetRenderMode(this);
        }
        
        private void TBchangeFileName_PreviewTextInput(object sender, TextCompositionEventArgs e) {
        }
        
        private void TBchangeFileName_TextChanged(object sender, TextChangedEventArgs e) {
            ValidateData(true);
        }
        
        private void TBchangeFontID_PreviewTextInput(object sender, TextCompositionEventArgs e) {
        }
        
        private void TBchangeFontID_TextChanged(object sender, TextChangedEventArgs e) {
            ValidateData(true);
        }
    }
}
