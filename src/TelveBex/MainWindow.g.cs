#pragma warning disable 1591

namespace TelveBex {
    using TelveBex.Tools;
    using TelveBex.Models.ToolsItems;
    using TelveBex.Models;
    using TelveBex.Views;
    using System;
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
    
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((TelveBex.MainWindow)(target)).ContentRendered += new System.EventHandler(this.OnLayoutUpdated);
            ((TelveBex.MainWindow)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.HandleShortcutKeys);
            ((TelveBex.MainWindow)(target)).MouseMove += new System.Windows.Input.MouseEventHandler(this.UpdateTabMenuState);
            ((TelveBex.MainWindow)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.ConfirmClose);
            return;
            case 2:
            this.mainGrid = ((System.Windows.Controls.Grid)(target));
            this.mainGrid.Drop += new System.Windows.DragEventHandler(this.OnFileDrop);
            return;
            case 3:
            this.topGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this.ButtonsPrimary = ((TelveBex.Views.UIMainButtons)(target));
            return;
            case 5:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnWindowLoaded);
            return;
            case 6:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnBrowseClick);
            return;
            case 7:
            this.MainButtonSecond = ((TelveBex.Views.UIMainButtons)(target));
            return;
            case 8:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnRunSetupClick);
            return;
            case 9:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSaveFileClick2);
            return;
            case 10:
            this.mainButtonsTop = ((TelveBex.Views.UIMainButtons)(target));
            return;
            case 11:
            this.mainButtonsBottom = ((TelveBex.Views.UIMainButtons)(target));
            return;
            case 12:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnLoadFileClick);
            return;
            case 13:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnEditFontsClicked);
            return;
            case 14:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnExportClick);
            return;
            case 15:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnExportClick);
            return;
            case 16:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnPrintClick);
            return;
            case 17:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnPrintClick);
            return;
            case 18:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnEthLocatorClick);
            return;
            case 19:
            this.MainButtonFifth = ((TelveBex.Views.UIMainButtons)(target));
            return;
            case 20:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnVerbosityChanged);
            return;
            case 21:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnVideoListClick);
            return;
            case 22:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnAboutClick);
            return;
            case 23:
            this.mainDockPanel = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 24:
            this.contentGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 25:
            this.SetupGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 26:
            this.LogoGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 27:
            this.DetailsExpander = ((System.Windows.Controls.Expander)(target));
            this.DetailsExpander.Expanded += new System.Windows.RoutedEventHandler(this.ApplyColumnWidth);
            this.DetailsExpander.Collapsed += new System.Windows.RoutedEventHandler(this.SaveColumnWidth);
            return;
            case 28:
            this.ContentScroller = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 29:
            this.ContentGrid2 = ((System.Windows.Controls.Grid)(target));
            return;
            case 30:
            this.previewGrid = ((System.Windows.Controls.Grid)(target));
            this.previewGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnPrintTabClick);
            return;
            case 31:
            this.StatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 32:
            this.ContentFooterGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 33:
            this.StatusLabel = ((System.Windows.Controls.Label)(target));
            this.StatusLabel.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnHeaderOneClick);
            return;
            case 34:
            this.cellLabelTwo = ((System.Windows.Controls.Label)(target));
            this.cellLabelTwo.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnHeaderTwoClick);
            return;
            case 35:
            this.cellLabelThree = ((System.Windows.Controls.Label)(target));
            this.cellLabelThree.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnCellThreeClick);
            return;
            case 36:
            this.cellLabelFour = ((System.Windows.Controls.Label)(target));
            this.cellLabelFour.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnCellFourClick);
            return;
            case 37:
            this.cellLabelFive = ((System.Windows.Controls.Label)(target));
            this.cellLabelFive.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnCellFiveClick);
            return;
            case 38:
            this.cellLabelSix = ((System.Windows.Controls.Label)(target));
            this.cellLabelSix.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnCellSixClick);
            return;
            case 39:
            this.cellLabelSeven = ((System.Windows.Controls.Label)(target));
            this.cellLabelSeven.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnCellSevenClick);
            return;
            case 40:
            this.ProgressLabel = ((System.Windows.Controls.Label)(target));
            this.ProgressLabel.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnCellEightClick);
            return;
            case 41:
            this.cellLabelNine = ((System.Windows.Controls.Label)(target));
            this.cellLabelNine.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnCellNineClick);
            return;
            case 42:
            this.SideGrid = ((System.Windows.Controls.Grid)(target));
            this.SideGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnFirstTabClick);
            return;
            case 43:
            this.InfoText2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 44:
            this.DetailGrid = ((System.Windows.Controls.Grid)(target));
            this.DetailGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnDefaultTabClick);
            return;
            case 45:
            this.InfoText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 46:
            this.SectionGridOne = ((System.Windows.Controls.Grid)(target));
            return;
            case 47:
            this.InfoLabel = ((System.Windows.Controls.Label)(target));
            this.InfoLabel.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnToolsTabOneClick);
            return;
            case 48:
            this.SectionLabelTwo = ((System.Windows.Controls.Label)(target));
            this.SectionLabelTwo.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnToolsTabTwoClick);
            return;
            case 49:
            this.FooterGrid = ((System.Windows.Controls.Grid)(target));
            this.FooterGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnSecondTabClick);
            return;
            case 50:
            this.SectionTitleOne = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 51:
            this.ContentGrid = ((System.Windows.Controls.Grid)(target));
            this.ContentGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnThirdTabClick);
            return;
            case 52:
            this.FooterText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 53:
            this.SectionGridFour = ((System.Windows.Controls.Grid)(target));
            this.SectionGridFour.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnFourthTabClick);
            return;
            case 54:
            this.SectionTitleThree = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 55:
            this.FooterGridOne = ((System.Windows.Controls.Grid)(target));
            this.FooterGridOne.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnFifthTabClick);
            return;
            case 56:
            this.FooterTextOne = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 57:
            this.FooterGridTwo = ((System.Windows.Controls.Grid)(target));
            this.FooterGridTwo.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnSixthTabClick);
            return;
            case 58:
            this.FooterTextTwo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 59:
            this.mainTabControl = ((System.Windows.Controls.TabControl)(target));
            this.mainTabControl.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnTabSelectionChanged);
            return;
            case 60:
            this.PrintTabItem = ((System.Windows.Controls.TabItem)(target));
            return;
            case 61:
            this.SecondaryTabControl = ((System.Windows.Controls.TabControl)(target));
            return;
            case 62:
            this.InfoTabItem = ((System.Windows.Controls.TabItem)(target));
            return;
            case 63:
            this.infoDockPanel = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 64:
            this.InfoTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 65:
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnCopyClick);
            return;
            case 66:
            this.itemTabOne = ((TelveBex.Views.SetupItemTab)(target));
            return;
            case 67:
            this.SetupTab = ((TelveBex.Views.SetupItemTab)(target));
            return;
            case 68:
            this.itemTabThree = ((TelveBex.Views.SetupItemTab)(target));
            return;
            case 69:
            this.itemTabFour = ((TelveBex.Views.SetupItemTab)(target));
            return;
            case 70:
            this.SetupTabSecond = ((TelveBex.Views.SetupItemTab)(target));
            return;
            case 71:
            this.itemTabSix = ((TelveBex.Views.SetupItemTab)(target));
            return;
            case 72:
            this.itemTabSeven = ((TelveBex.Views.SetupItemTab)(target));
            return;
            case 73:
            this.SetupTabThird = ((TelveBex.Views.SetupItemTab)(target));
            return;
            case 74:
            this.SetupTabTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 75:
            this.unitTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 76:
            this.fontListPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 77:
            this.openButton = ((System.Windows.Controls.Button)(target));
            this.openButton.Click += new System.Windows.RoutedEventHandler(this.OnLoadFactoryValuesClick);
            return;
            case 78:
            this.ActionButton3 = ((System.Windows.Controls.Button)(target));
            this.ActionButton3.Click += new System.Windows.RoutedEventHandler(this.OnLoadPrinterValuesClick);
            return;
            case 79:
            this.TabItemOne = ((System.Windows.Controls.TabItem)(target));
            return;
            case 80:
            this.logoListGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 81:
            this.logoListBox = ((TelveBex.Views.UserControlListBoxImages)(target));
            return;
            case 82:
            this.ImagePreviewGrid = ((System.Windows.Controls.Grid)(target));
            this.ImagePreviewGrid.SizeChanged += new System.Windows.SizeChangedEventHandler(this.OnPreviewSizeChanged);
            return;
            case 83:
            this.previewBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 84:
            this.PreviewImage = ((System.Windows.Controls.Image)(target));
            return;
            case 85:
            this.GridToggleButton = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 86:
            this.FitToggleButton = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 87:
            this.OpButton = ((TelveBex.Views.UIToolsOpButton)(target));
            return;
            case 88:
            this.OpButton2 = ((TelveBex.Views.UIToolsOpButton)(target));
            return;
            case 89:
            this.OpButton3 = ((TelveBex.Views.UIToolsOpButton)(target));
            return;
            case 90:
            this.OpButton4 = ((TelveBex.Views.UIToolsOpButton)(target));
            return;
            case 91:
            this.OpButton5 = ((TelveBex.Views.UIToolsOpButton)(target));
            return;
            case 92:
            this.OpButton6 = ((TelveBex.Views.UIToolsOpButton)(target));
            return;
            case 93:
            this.OpButtonPlus = ((TelveBex.Views.UIToolsOpButtonPlus)(target));
            return;
            case 94:
            this.OpButtonMinus = ((TelveBex.Views.UIToolsOpButtonMinus)(target));
            return;
            case 95:
            this.OpButtonPlus2 = ((TelveBex.Views.UIToolsOpButtonPlus)(target));
            return;
            case 96:
            this.MoveUpButton = ((TelveBex.Views.UIToolsOpButtonMinus)(target));
            return;
            case 97:
            this.ClipboardButton = ((System.Windows.Controls.Button)(target));
            this.ClipboardButton.Click += new System.Windows.RoutedEventHandler(this.OnAddImageClick);
            return;
            case 98:
            this.ExecuteButton = ((System.Windows.Controls.Button)(target));
            this.ExecuteButton.Click += new System.Windows.RoutedEventHandler(this.OnRemoveImageClick);
            return;
            case 99:
            this.clearButton = ((System.Windows.Controls.Button)(target));
            this.clearButton.Click += new System.Windows.RoutedEventHandler(this.ApplyLogoChanges);
            return;
            case 100:
            this.ActionButton2 = ((System.Windows.Controls.Button)(target));
            this.ActionButton2.Click += new System.Windows.RoutedEventHandler(this.StartBackgroundOperation);
            return;
            case 101:
            this.printButton2 = ((System.Windows.Controls.Button)(target));
            this.printButton2.Click += new System.Windows.RoutedEventHandler(this.BrowseUpgradeFile);
            return;
            case 102:
            this.TabItemTwo = ((System.Windows.Controls.TabItem)(target));
            return;
            case 103:
            this.blackmarkGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 104:
            this.importToolsButton = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 105:
            this.toolsButton2 = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 106:
            this.toolsButton3 = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 107:
            this.toolsButton4 = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 108:
            this.toolsButton5 = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 109:
            this.exportToolsButton = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 110:
            this.toolsButton6 = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 111:
            this.toolsButton7 = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 112:
            this.editableGridSetup = ((TelveBex.Views.UIEditableGrid)(target));
            return;
            case 113:
            this.setupOpButton1 = ((TelveBex.Views.UIToolsOpButton)(target));
            return;
            case 114:
            this.setupOpButton2 = ((TelveBex.Views.UIToolsOpButton)(target));
            return;
            case 115:
            this.setupOpButton3 = ((TelveBex.Views.UIToolsOpButton)(target));
            return;
            case 116:
            this.ToolsArrowButton = ((TelveBex.Views.UIToolsOpButtonArrow)(target));
            return;
            case 117:
            this.MoveDownButton = ((TelveBex.Views.UIToolsOpButtonArrow)(target));
            return;
            case 118:
            this.ArrowButton3 = ((TelveBex.Views.UIToolsOpButtonArrow)(target));
            return;
            case 119:
            this.ArrowButton4 = ((TelveBex.Views.UIToolsOpButtonArrow)(target));
            return;
            case 120:
            this.openFileButton = ((System.Windows.Controls.Button)(target));
            this.openFileButton.Click += new System.Windows.RoutedEventHandler(this.OnOpenFileClick);
            return;
            case 121:
            this.ActionButton = ((System.Windows.Controls.Button)(target));
            this.ActionButton.Click += new System.Windows.RoutedEventHandler(this.OnValidateAndRunClick);
            return;
            case 122:
            this.printButton = ((System.Windows.Controls.Button)(target));
            this.printButton.Click += new System.Windows.RoutedEventHandler(this.OnOpenCfnFileClick);
            return;
            case 123:
            this.resetButton = ((System.Windows.Controls.Button)(target));
            this.resetButton.Click += new System.Windows.RoutedEventHandler(this.OnSaveFileClick);
            return;
            case 124:
            this.TabItemThree = ((System.Windows.Controls.TabItem)(target));
            return;
            case 125:
            this.uploadPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 126:
            this.uploadRow1Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 127:
            this.uploadRow1Button = ((System.Windows.Controls.Button)(target));
            this.uploadRow1Button.Click += new System.Windows.RoutedEventHandler(this.OnUploadSptClick);
            return;
            case 128:
            this.uploadRow1Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 129:
            this.uploadRow2Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 130:
            this.uploadRow2Button = ((System.Windows.Controls.Button)(target));
            this.uploadRow2Button.Click += new System.Windows.RoutedEventHandler(this.OnUploadSptClick);
            return;
            case 131:
            this.uploadRow2Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 132:
            this.uploadRow3Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 133:
            this.ExportButton = ((System.Windows.Controls.Button)(target));
            this.ExportButton.Click += new System.Windows.RoutedEventHandler(this.OnUploadSptClick);
            return;
            case 134:
            this.uploadRow3Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 135:
            this.uploadRow4Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 136:
            this.uploadRow4Button = ((System.Windows.Controls.Button)(target));
            this.uploadRow4Button.Click += new System.Windows.RoutedEventHandler(this.OnUploadSptClick);
            return;
            case 137:
            this.uploadRow4Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 138:
            this.uploadRow5Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 139:
            this.uploadRow5Button = ((System.Windows.Controls.Button)(target));
            this.uploadRow5Button.Click += new System.Windows.RoutedEventHandler(this.OnUploadSptClick);
            return;
            case 140:
            this.uploadRow5Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 141:
            this.uploadRow6Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 142:
            this.uploadRow6Button = ((System.Windows.Controls.Button)(target));
            this.uploadRow6Button.Click += new System.Windows.RoutedEventHandler(this.OnUploadSptClick);
            return;
            case 143:
            this.uploadRow6Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 144:
            this.uploadRow7Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 145:
            this.uploadRow7Button = ((System.Windows.Controls.Button)(target));
            this.uploadRow7Button.Click += new System.Windows.RoutedEventHandler(this.OnUploadSptClick);
            return;
            case 146:
            this.uploadRow7Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 147:
            this.TabItemFour = ((System.Windows.Controls.TabItem)(target));
            return;
            case 148:
            this.upgradeGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 149:
            this.upgradeListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 150:
            this.upgradeButtonsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 151:
            this.browseFileButton = ((System.Windows.Controls.Button)(target));
            this.browseFileButton.Click += new System.Windows.RoutedEventHandler(this.OnBrowseFileClick);
            return;
            case 152:
            this.writeModuleButton = ((System.Windows.Controls.Button)(target));
            this.writeModuleButton.Click += new System.Windows.RoutedEventHandler(this.OnWriteModuleClick);
            return;
            case 153:
            this.upgradeButton = ((System.Windows.Controls.Button)(target));
            this.upgradeButton.Click += new System.Windows.RoutedEventHandler(this.OnUpgradeClick);
            return;
            case 154:
            this.TabItemFive = ((System.Windows.Controls.TabItem)(target));
            return;
            case 155:
            this.operationsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 156:
            this.operationRow1Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 157:
            this.operationRow1Label = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 158:
            this.operationRow1ButtonA = ((System.Windows.Controls.Button)(target));
            this.operationRow1ButtonA.Click += new System.Windows.RoutedEventHandler(this.StartWaitingOperation);
            return;
            case 159:
            this.operationRow1ButtonB = ((System.Windows.Controls.Button)(target));
            this.operationRow1ButtonB.Click += new System.Windows.RoutedEventHandler(this.StartWaitingOperation);
            return;
            case 160:
            this.operationRow1Value = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 161:
            this.operationRow2Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 162:
            this.operationRow2Label = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 163:
            this.operationRow2ButtonA = ((System.Windows.Controls.Button)(target));
            this.operationRow2ButtonA.Click += new System.Windows.RoutedEventHandler(this.StartWaitingOperation);
            return;
            case 164:
            this.operationRow2ButtonB = ((System.Windows.Controls.Button)(target));
            this.operationRow2ButtonB.Click += new System.Windows.RoutedEventHandler(this.StartWaitingOperation);
            return;
            case 165:
            this.operationRow2Value = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 166:
            this.operationRow3Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 167:
            this.operationRow3Label = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 168:
            this.operationRow3ButtonA = ((System.Windows.Controls.Button)(target));
            this.operationRow3ButtonA.Click += new System.Windows.RoutedEventHandler(this.StartWaitingOperation);
            return;
            case 169:
            this.operationRow3ButtonB = ((System.Windows.Controls.Button)(target));
            this.operationRow3ButtonB.Click += new System.Windows.RoutedEventHandler(this.StartWaitingOperation);
            return;
            case 170:
            this.operationRow3Value = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 171:
            this.operationRow4Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 172:
            this.operationRow4Label = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 173:
            this.operationRow4ButtonA = ((System.Windows.Controls.Button)(target));
            this.operationRow4ButtonA.Click += new System.Windows.RoutedEventHandler(this.StartWaitingOperation);
            return;
            case 174:
            this.operationRow4ButtonB = ((System.Windows.Controls.Button)(target));
            this.operationRow4ButtonB.Click += new System.Windows.RoutedEventHandler(this.StartWaitingOperation);
            return;
            case 175:
            this.operationRow4Value = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 176:
            this.operationRow5Panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 177:
            this.operationRow5Button = ((System.Windows.Controls.Button)(target));
            this.operationRow5Button.Click += new System.Windows.RoutedEventHandler(this.StartWaitingOperation);
            return;
            case 178:
            this.TabItemSix = ((System.Windows.Controls.TabItem)(target));
            return;
            case 179:
            this.statusItemPanel = ((TelveBex.Views.StatusItemPanel)(target));
            return;
            case 180:
            this.printJobGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 181:
            this.startPrintJobButton = ((System.Windows.Controls.Button)(target));
            this.startPrintJobButton.Click += new System.Windows.RoutedEventHandler(this.OnStartPrintJob);
            return;
            case 182:
            this.printJobText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 183:
            this.printJobSlider = ((System.Windows.Controls.Slider)(target));
            return;
            case 184:
            ((System.Windows.Controls.TextBox)(target)).AddHandler(System.Windows.DataObject.PastingEvent, new System.Windows.DataObjectPastingEventHandler(this.OnPasteFilter));
            ((System.Windows.Controls.TextBox)(target)).PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.OnPreviewTextInputFilter);
            return;
            case 185:
            this.printJobStatusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 186:
            this.TabItemSeven = ((System.Windows.Controls.TabItem)(target));
            return;
            case 187:
            this.blackmarkSetupGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 188:
            this.ElementSelector = ((System.Windows.Controls.ComboBox)(target));
            this.ElementSelector.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnSetupTabChanged);
            return;
            case 189:
            this.blackmarkLeftPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 190:
            this.blackmarkLeftEdit = ((TelveBex.Views.UIEditNumber)(target));
            return;
            case 191:
            this.blackmarkRightPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 192:
            this.blackmarkRightEdit = ((TelveBex.Views.UIEditNumber)(target));
            return;
            case 193:
            this.blackmarkHeightPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 194:
            this.blackmarkHeightEdit = ((TelveBex.Views.UIEditNumber)(target));
            return;
            case 195:
            this.blackmarkWidthPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 196:
            this.blackmarkWidthEdit = ((TelveBex.Views.UIEditNumber)(target));
            return;
            case 197:
            this.cutPositionPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 198:
            this.cutPositionEdit = ((TelveBex.Views.UIEditNumber)(target));
            return;
            case 199:
            this.stockControlPositionPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 200:
            this.stockControlPositionEdit = ((TelveBex.Views.UIEditNumber)(target));
            return;
            case 201:
            this.stockControlHeightPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 202:
            this.stockControlHeightEdit = ((TelveBex.Views.UIEditNumber)(target));
            return;
            case 203:
            this.thresholdPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 204:
            this.thresholdText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 205:
            this.ToolsButton = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 206:
            this.ThresholdSlider = ((System.Windows.Controls.Slider)(target));
            this.ThresholdSlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.OnBWThresholdChanged);
            return;
            case 207:
            this.scanViewPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 208:
            this.ScanView = ((TelveBex.Views.UIScanView)(target));
            return;
            case 209:
            this.scanGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 210:
            this.scanScroller = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 211:
            this.modeButtonsPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 212:
            this.stockControlModeButton = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 213:
            this.cutModeButton = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 214:
            this.blackmarkModeButton = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 215:
            this.zoomPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 216:
            this.fitWidthButton = ((System.Windows.Controls.Button)(target));
            this.fitWidthButton.Click += new System.Windows.RoutedEventHandler(this.OnFitWidthClick);
            return;
            case 217:
            this.fitHeightButton = ((System.Windows.Controls.Button)(target));
            this.fitHeightButton.Click += new System.Windows.RoutedEventHandler(this.OnFitHeightClick);
            return;
            case 218:
            this.scalePanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 219:
            this.scaleLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 220:
            this.scaleSlider = ((System.Windows.Controls.Slider)(target));
            this.scaleSlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.OnScaleChanged);
            return;
            case 221:
            this.blackmarkSetupButton = ((System.Windows.Controls.Button)(target));
            this.blackmarkSetupButton.Click += new System.Windows.RoutedEventHandler(this.OnBlackmarkSetupClick);
            return;
            case 222:
            this.resetTemplatesButton = ((System.Windows.Controls.Button)(target));
            this.resetTemplatesButton.Click += new System.Windows.RoutedEventHandler(this.ResetBlackmarkTemplates);
            return;
            case 223:
            this.TabItemEight = ((System.Windows.Controls.TabItem)(target));
            return;
            case 224:
            this.PrintDeviceButton = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 225:
            this.HeadTestButton = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 226:
            this.FlashResetButton = ((TelveBex.Views.UIToolsButton)(target));
            return;
            case 227:
            this.MainTabs = ((System.Windows.Controls.TabControl)(target));
            return;
            case 228:
            this.FirstFontsTab = ((System.Windows.Controls.TabItem)(target));
            return;
            case 229:
            this.FirstFontsList = ((TelveBex.Views.UserControlListBoxFonts)(target));
            return;
            case 230:
            this.SecondFontsTab = ((System.Windows.Controls.TabItem)(target));
            return;
            case 231:
            this.SecondFontsList = ((TelveBex.Views.UserControlListBoxFonts)(target));
            return;
            case 232:
            this.ThirdFontsTab = ((System.Windows.Controls.TabItem)(target));
            return;
            case 233:
            this.SoftFontIdList = ((TelveBex.Views.UserControlListBoxFonts)(target));
            return;
            case 234:
            this.readPrinterButton = ((System.Windows.Controls.Button)(target));
            this.readPrinterButton.Click += new System.Windows.RoutedEventHandler(this.OnReadPrinterClick);
            return;
            case 235:
            this.importFontsButton = ((System.Windows.Controls.Button)(target));
            this.importFontsButton.Click += new System.Windows.RoutedEventHandler(this.OnImportFontsClick);
            return;
            case 236:
            this.deleteFontButton = ((System.Windows.Controls.Button)(target));
            this.deleteFontButton.Click += new System.Windows.RoutedEventHandler(this.OnDeleteFontClick);
            return;
            case 237:
            this.fontsExpander = ((System.Windows.Controls.Expander)(target));
            return;
            }
            this.isBusy = true;
        }
    }
}

#pragma warning restore 1591
