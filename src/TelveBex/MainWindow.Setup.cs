/*
 * Members of the main window that other parts name but no piece holds: the constructor, which
 * makes the communication objects, the worker events, the setup lists and the menu states that
 * OpenSettingsMenu copies into the menu; the window's KeyDown handler (its key bindings are not in
 * the source, so no key starts a job); and the refresh and message-box captions that LogoItem uses
 * before it reports a refused import.
 */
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
