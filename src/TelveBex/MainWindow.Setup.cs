/*
 * Members of the main window that other parts name but no piece holds: the constructor, which
 * makes the communication objects, the worker events, the setup lists and the menu states that
 * OpenSettingsMenu copies into the menu, and joins the tool buttons (whose UiClick carries the
 * mouse arguments their handlers take), the glyph grid and the scan view to their handlers; the
 * window's KeyDown handler (its key bindings are not in the source, so no key starts a job); and
 * the refresh and message-box captions that LogoItem uses before it reports a refused import.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelveBex.Communication;
using TelveBex.Models;

namespace TelveBex
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            currentIstance = this;
            registryKeys = new RegistryKeys();
            registryKeys.RegistryKeysRead();
            commPortSettings = new CommPortSettings();
            commLayer = new CommLayer();
            printerComm = new PrinterComm();
            startEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
            doneEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
            firstTabItems = new List<SetupItemType>();
            setupItems = new List<SetupItemType>();
            printerSetupItems = new List<SetupItemType>();
            fontSetupItems = new List<SetupItemType>();
            fifthTabItems = new List<SetupItemType>();
            sixthTabItems = new List<SetupItemType>();
            seventhTabItems = new List<SetupItemType>();
            eighthTabItems = new List<SetupItemType>();
            fontMenuItem = new MenuItem();
            fontMenuItem2 = new MenuItem();
            menuItemSave = new MenuItem();
            menuItemPrint = new MenuItem();
            calibrationMenuItem = new MenuItem();
            exitMenuItem = new MenuItem();
            blackmarkMenuItem = new MenuItem();

            // The tool buttons raise UiClick with the mouse arguments of the press.
            EventHandler imageOp = (s, e) => OnImageSizeClick(s, (MouseButtonEventArgs)e);
            OpButton.UiClick += imageOp;
            OpButton2.UiClick += imageOp;
            OpButton3.UiClick += imageOp;
            OpButton4.UiClick += imageOp;
            OpButton5.UiClick += imageOp;
            OpButton6.UiClick += imageOp;
            OpButtonPlus.UiClick += imageOp;
            OpButtonMinus.UiClick += imageOp;
            OpButtonPlus2.UiClick += imageOp;
            MoveUpButton.UiClick += imageOp;
            GridToggleButton.UiClick += (s, e) => OnPreviewToggleClick(s, (MouseButtonEventArgs)e);
            FitToggleButton.UiClick += (s, e) => FitPreviewImage(s, (MouseButtonEventArgs)e);
            EventHandler drawType = (s, e) => OnDrawTypeButtonClick(s, (MouseButtonEventArgs)e);
            importToolsButton.UiClick += drawType;
            toolsButton2.UiClick += drawType;
            toolsButton3.UiClick += drawType;
            toolsButton4.UiClick += drawType;
            toolsButton5.UiClick += drawType;
            EventHandler colorType = (s, e) => OnColorTypeButtonClick(s, (MouseButtonEventArgs)e);
            exportToolsButton.UiClick += colorType;
            toolsButton6.UiClick += colorType;
            toolsButton7.UiClick += colorType;
            EventHandler invertMirror = (s, e) => OnInvertMirrorButtonClick(s, (MouseButtonEventArgs)e);
            setupOpButton1.UiClick += invertMirror;
            setupOpButton2.UiClick += invertMirror;
            setupOpButton3.UiClick += invertMirror;
            EventHandler moveArrow = (s, e) => OnMoveArrowClick(s, (MouseButtonEventArgs)e);
            ToolsArrowButton.UiClick += moveArrow;
            MoveDownButton.UiClick += moveArrow;
            ArrowButton3.UiClick += moveArrow;
            ArrowButton4.UiClick += moveArrow;
            editableGridSetup.SelectDrawTypeDelegateCallback = SelecDrawTypeDelegateCallbackfn;
            EventHandler fontTab = (s, e) => OnToolsButtonMouseDown(s, (MouseButtonEventArgs)e);
            PrintDeviceButton.UiClick += fontTab;
            HeadTestButton.UiClick += fontTab;
            FlashResetButton.UiClick += fontTab;
            EventHandler scanMode = (s, e) => OnToolsButtonClick(s, (MouseButtonEventArgs)e);
            stockControlModeButton.UiClick += scanMode;
            cutModeButton.UiClick += scanMode;
            blackmarkModeButton.UiClick += scanMode;
            ToolsButton.UiClick += (s, e) => OnScanPreviewMouseUp(s, (MouseButtonEventArgs)e);
            // The scan view reports a marker moved by the mouse; its answer is not used.
            ScanView.PositionChangedCutDelegateCallback = m => { PositionChangedCutDelegateCallbackfn(m); return true; };
            ScanView.PositionChangedStockControlDelegateCallback = m => { PositionChangedStockControlDelegateCallbackfn(m); return true; };
            ScanView.PositionChangedStockControlHeightDelegateCallback = m => { PositionChangedStockControlHeightDelegateCallbackfn(m); return true; };
            ScanView.PositionChangedBMRightDelegateCallback = m => { PositionChangedBMRightDelegateCallbackfn(m); return true; };
            ScanView.PositionChangedBMWidthDelegateCallback = m => { PositionChangedBMWidthDelegateCallbackfn(m); return true; };
            ScanView.PositionChangedBMHeightDelegateCallback = m => { PositionChangedBMHeightDelegateCallbackfn(m); return true; };
        }

        // hidden text, not in the source
        internal readonly string[] _arrMessageBoxResources = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

        private void HandleShortcutKeys(object sender, KeyEventArgs e)
        {
        }

        internal void RefreshUI(bool bWorking)
        {
            SetControlsEnabled(!bWorking, !bWorking);
        }
    }
}
