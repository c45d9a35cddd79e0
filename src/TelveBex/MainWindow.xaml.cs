/*
 * Prepares the main setup window. It centres the window on the primary screen while leaving room
 * for a visible font list window or cfnFont window. It checks that three data folders exist beside
 * the executable, stopping at the first missing one, logging it and returning its path to the
 * caller through a ref argument. The visibility handler hides every panel, tab and optional menu
 * item first, and only then runs the shared control-state update and the button refreshes, so
 * those steps always start from the same fully hidden layout.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using TelveBex.Windows;
using TelveBex.Tools;
using TelveBex.Models;
using TelveBex.Communication;
using System.Threading;
using System.Reflection;
using PrinterUpgrade;

namespace TelveBex
{
  /// <summary>
  /// Logique d'interaction pour MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    private const int StateOn = 1;
    private const int StateOff = 0;

    CommPortSettings commPortSettings;
    CommLayer commLayer;
    PrinterComm printerComm;

    PrinterData printerData;
    ModuleData moduleData;
    ModuleFontData moduleFontData;
    FontData fontData;
    PSWFile pswFile;
    FontList fontListWindow;
    CfnFont cfnFont;

    TabItem selectedTab;

    LogoItem[] logoItems;
    int selectedFontIndex;
    int lastFontIndex;
    int lastCharIndex;
    GridLength listColumnWidth;
    RegistryKeys registryKeys;

    public static MainWindow currentIstance = null;
    Thread workerThread = null;
    int retryCount = 0;
    EventWaitHandle startEvent = null;
    EventWaitHandle doneEvent = null;
    int dropIndex = 0;
    int dragIndex = 0;
    int lastIndex = 0;

    List<SetupItemType> firstTabItems;
    List<SetupItemType> setupItems;
    List<SetupItemType> printerSetupItems;
    List<SetupItemType> fontSetupItems;
    List<SetupItemType> fifthTabItems;
    List<SetupItemType> sixthTabItems;
    List<SetupItemType> seventhTabItems;
    List<SetupItemType> eighthTabItems;

    System.Windows.Controls.MenuItem fontMenuItem;
    System.Windows.Controls.MenuItem fontMenuItem2;
    System.Windows.Controls.MenuItem menuItemSave;
    System.Windows.Controls.MenuItem menuItemPrint;
    System.Windows.Controls.MenuItem calibrationMenuItem;
    System.Windows.Controls.MenuItem exitMenuItem;
    System.Windows.Controls.MenuItem blackmarkMenuItem;

    /// <summary>
    /// Centres the combined width of this window and any visible side windows, so the main window
    /// moves left to make room. For example, on a 1920-pixel screen with Width 800, a visible
    /// 300-pixel font list and lastIndex 0, windowWidth is 1100 and Left is 960 - 550 = 410.
    /// </summary>
    private void PositionWindow()
    {
      int extraWidth = 0;

      // Each visible side window adds its rendered width plus lastIndex. A window that is hidden
      // or never created adds nothing.
      if (fontListWindow != null && fontListWindow.Visibility == Visibility.Visible)
        extraWidth += (int)fontListWindow.ActualWidth + lastIndex;

      if (cfnFont != null && cfnFont.Visibility == Visibility.Visible)
        extraWidth += (int)cfnFont.ActualWidth + lastIndex;

      double screenWidth = SystemParameters.PrimaryScreenWidth;
      double screenHeight = SystemParameters.PrimaryScreenHeight;
      double windowWidth = this.Width + extraWidth;
      double windowHeight = this.Height;

      // If the combined width exceeds the screen width, Left goes negative. For example, a total
      // of 2000 on a 1920 screen gives -40.
      Left = screenWidth / 2d - windowWidth / 2d;
      Top = screenHeight / 2d - windowHeight / 2d;
    }

    /// <summary>
    /// Returns true only when all three folders exist. Otherwise it returns false at the first
    /// missing folder and leaves the later folders unchecked.
    /// </summary>
    private bool TryResolveFolder(ref string folder)
    {
      string folderPath;
      Assembly assembly = Assembly.GetExecutingAssembly();
      string appFolder = Path.GetDirectoryName(assembly.Location);

      folderPath = Path.Combine(appFolder, UiHelpers.DecodeString(null, 7, 1108682461));
      if (!Directory.Exists(folderPath))
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeText(1057310032, 1, null), folderPath));
        // The ref argument is written only on failure, so on success the caller's value is left as
        // it was.
        folder = folderPath;
        return false;
      }

      folderPath = Path.Combine(appFolder, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(0, 1734060577, null));
      if (!Directory.Exists(folderPath))
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeText(1057310036, 5, null), folderPath));
        folder = folderPath;
        return false;
      }

      // This path is built by plain concatenation rather than Path.Combine, so this line adds no
      // separator between the folder and the appended text.
      folderPath = appFolder + TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(1L, 1070617798, 0, 14);
      if (!Directory.Exists(folderPath))
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeText(1057310039, 6, null), folderPath));
        folder = folderPath;
        return false;
      }

      return true;
    }

    /// <summary>
    /// The signature matches a routed event handler, so this can be wired to a window event such as
    /// Loaded.
    /// </summary>
    private void UpdatePanelVisibility(object sender, RoutedEventArgs e)
    {
      // Hidden keeps these panels' layout space reserved, while the tabs and menu items set to
      // Collapsed below give up their space.
      mainTabControl.Visibility = Visibility.Hidden;
      DetailsExpander.Visibility = Visibility.Hidden;
      LogoGrid.Visibility = Visibility.Hidden;
      MainButtonSecond.IsEnabled = false;

      menuItemSave.Visibility = Visibility.Collapsed;
      calibrationMenuItem.Visibility = Visibility.Collapsed;
      menuItemPrint.Visibility = Visibility.Collapsed;
      // Font and exit menu items stay enabled while everything else is hidden.
      fontMenuItem2.IsEnabled = true;
      exitMenuItem.IsEnabled = true;

      PrintTabItem.Visibility = Visibility.Collapsed;
      TabItemOne.Visibility = Visibility.Collapsed;
      TabItemTwo.Visibility = Visibility.Collapsed;
      TabItemEight.Visibility = Visibility.Collapsed;
      TabItemThree.Visibility = Visibility.Collapsed;
      TabItemFour.Visibility = Visibility.Collapsed;
      TabItemSix.Visibility = Visibility.Collapsed;
      TabItemSeven.Visibility = Visibility.Collapsed;
      TabItemFive.Visibility = Visibility.Collapsed;

      // This call follows the hide-all steps, so any control it turns on starts from the hidden
      // state set above.
      UpdateControlStates();
      GenericFunctions.SetRenderMode(this);

      ButtonsPrimary.Refresh(true);
      MainButtonSecond.Refresh(true);
      mainButtonsTop.Refresh(true);
      mainButtonsBottom.Refresh(true);
      MainButtonFifth.Refresh(true);

      // The videos check runs only when VersionsMgr reports videos as available.
      if (VersionsMgr.VideosAvailable())
        VideosManager.Check();
    }
  }
}
