/*
 * Edits a logo's file name, numeric ID and storage, starting from the item passed in and rejecting
 * choices that clash with the names and IDs the caller supplies. Every edit in either text box
 * reruns ValidateData, which copies the inputs into ImageFilename, ImageID and ImageStorage and
 * enables OK only when every check passes. OK runs the checks again and closes with DialogResult
 * true, and the caller then reads those three properties.
 */
namespace TelveBex.Windows {
  using System.IO;
  using System.Text;
  using System.Windows;
  using System.Windows.Controls;
  
  
  public partial class SetImageInformationsWindow : Window {

    /// <summary>
    /// Names already in use, compared with the entered name without regard to case.
    /// </summary>
    private string[] strlistFilenameCurrent;

    /// <summary>
    /// IDs already in use; an entered ID equal to any of them is rejected.
    /// </summary>
    private ulong[] ullistIDCurrent;

    private string strFilenameOrigin;

    private ulong ullIDOrigin;

    private TelveBex.Models.LogoItem.LogoStorage nStorageOrigin;

    private bool bSupportLongFileName;

    private string _imageFilename = "";

    private ulong _imageId;

    private TelveBex.Models.LogoItem.LogoStorage _imageStorage;

    public string ImageFilename {
      get {
                return this._imageFilename;
            }
      set {
                this._imageFilename = value;
            }
    }
    
    public ulong ImageID {
      get {
                return this._imageId;
            }
      set {
                this._imageId = value;
            }
    }
    
    public TelveBex.Models.LogoItem.LogoStorage ImageStorage {
      get {
                return this._imageStorage;
            }
      set {
                this._imageStorage = value;
            }
    }
    
    public SetImageInformationsWindow(TelveBex.Models.LogoItem li, string[] _strlistFilenameCurrent, ulong[] _ullistIDCurrent, bool bSupportExternalStorege, bool _bSupportLongFileName) {
      this.InitializeComponent();
      this.Icon = TelveBex.Tools.IconManager.GetIcon();
      this.Owner = App.Current.MainWindow;
      this.strlistFilenameCurrent = _strlistFilenameCurrent;
      this.ullistIDCurrent = _ullistIDCurrent;
      this.strFilenameOrigin = li.Filename;
      this.ullIDOrigin = li.LogoId;
      this.nStorageOrigin = li.Storage;
      this.bSupportLongFileName = _bSupportLongFileName;
      // Setting Text raises TextChanged, so validation already runs here, before the storage list
      // has any items.
      this.filenameTextBox.Text = this.strFilenameOrigin;
      this.idTextBox.Text = ullIDOrigin.ToString();
      this.storageComboBox.Items.Add("FLASH (Built-in)");
      this.storageComboBox.Items.Add("SD");
      if ((bSupportExternalStorege == false)) {
        this.storageComboBox.SelectedIndex = 0;
        // The row's 32 pixels are read before the row is set to zero, so the window shrinks by the
        // same amount, from 230 to 198.
        System.Windows.GridLength gl = this.mainGrid.RowDefinitions[3].Height;
        this.mainGrid.RowDefinitions[3].Height = new System.Windows.GridLength(0);
        this.Height = (this.Height - gl.Value);
      }
      else {
        if ((nStorageOrigin == TelveBex.Models.LogoItem.LogoStorage.INTERNAL)) {
          this.storageComboBox.SelectedIndex = 0;
        }
        else {
          this.storageComboBox.SelectedIndex = 1;
        }
      }
    }
    
    /// <summary>
    /// The checks run as a chain: each later stage runs only while bResult is still true, so the
    /// first failure decides the result.
    /// </summary>
    public bool ValidateData(bool gestOkButton) {
      string strFileName;
      int i;
      string strTargetName;
      bool bResult = true;
      try {
        // Check if entries fulfill our requirement
        ImageFilename = filenameTextBox.Text;
        // Empty or non-numeric ID text makes the parse throw, and the catch turns that into a
        // failed check.
        ImageID = (uint)int.Parse(idTextBox.Text);
      
        // Get current storage
        ImageStorage = (TelveBex.Models.LogoItem.LogoStorage)storageComboBox.SelectedIndex;
      }
      catch (System.Exception) {
        bResult = false;
      }
      if (bResult) {
        if ((this.ImageFilename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)) {
          bResult = false;
        }
        // Without long-name support, the name before the extension may have at most 8 characters,
        // so ABCDEFGHI fails with 9.
        if ((bResult 
                    && (this.bSupportLongFileName == false) 
                    && (Path.GetFileNameWithoutExtension(this.ImageFilename).Length > 8))) {
          bResult = false;
        }
      }
      strFileName = this.ImageFilename;
      if (bResult) {
        bool notAZ09 = false;
        // Only ASCII letters, digits and underscore pass, so logo_1 is accepted while logo-1 or
        // logo.bmp is rejected.
        foreach (char c in strFileName)
        {
          if (!(((c >= 'A')
                      && (c <= 'Z'))
                      || ((c >= 'a')
                      && (c <= 'z'))
                      || (c == '_')
                      || ((c >= '0')
                      && (c <= '9'))))
          {
            notAZ09 = true;
          }
        }
        if (notAZ09)
        {
          bResult = false;
        }
      }
      if (bResult) {
        foreach (string strTarget in this.strlistFilenameCurrent) {
          strTargetName = strTarget;
          // Both sides are upper-cased, so Logo matches LOGO and counts as taken.
          if ((string.Compare(strFileName.ToUpper(), strTargetName.ToUpper()) == 0)) {
            bResult = false;
            break;
          }
        }
      }
      if (bResult) {
        // The ID text must pass GenericFunctions.IsaNumericField on its ASCII bytes before it is
        // compared with the IDs in use.
        if ((GenericFunctions.IsaNumericField(ASCIIEncoding.ASCII.GetBytes(this.idTextBox.Text)) == false)) {
          bResult = false;
        }
        else {
          for (i = 0; (i < this.ullistIDCurrent.Length); i = (i + 1)) {
            if ((this.ullistIDCurrent[i] == this.ImageID)) {
              bResult = false;
              break;
            }
          }
        }
      }
      if (((this.okButton != null) 
                  && gestOkButton)) {
        this.okButton.IsEnabled = bResult;
      }
      return bResult;
    }
    
    private void buttonOK_Click(object sender, RoutedEventArgs e) {
      if ((this.ValidateData(false) == false)) {
        return;
      }
      this.DialogResult = new System.Nullable<bool>(true);
      this.Close();
    }
    
    private void Window_Loaded(object sender, RoutedEventArgs e) {
      GenericFunctions.SetRenderMode(this);
    }
    
    private void inputFilename_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
    }
    
    private void inputFilename_TextChanged(object sender, TextChangedEventArgs e) {
      ValidateData(true);
    }
    
    private void inputID_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
    }
    
    private void inputID_TextChanged(object sender, TextChangedEventArgs e) {
      ValidateData(true);
    }
  }
}
