/*
 * Shows a byte array of printer options as one checkbox per bit, built from the Elements of a
 * SetupItemTypeCheckboxes, where each element gives a byte index and a bit mask. The SetupItem
 * setter must run first to create the checkboxes. Each checkbox's Tag holds its element index,
 * which SelectedValue and the two reset methods use to find the matching bit. Reading SetupItem
 * packs the checked boxes back into bytes and stores them in CurValue and CurUIValue.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;						// [Serializable]
using System.Windows;
using System.Windows.Controls;

using TelveBex.Models;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaction logic for UserControlDataTypeCheckboxes.xaml
    /// </summary>
    public partial class UserControlDataTypeCheckboxes : UserControl
    {
        // ================================================================
        private SetupItemTypeCheckboxes setupitem;


        // ================================================================
        public UserControlDataTypeCheckboxes()
        {
            InitializeComponent();

            // An empty item gives the control a data context before SetupItem is assigned.
            setupitem = new SetupItemTypeCheckboxes() ;

            this.DataContext = setupitem;

        }


        public SetupItemTypeCheckboxes SetupItem
        {
            get
            {
                // Reading the property commits the checkbox state: CurValue and CurUIValue are
                // both overwritten with the packed bytes before the item is returned.
                setupitem.CurValue = setupitem.CurUIValue = (byte[])SelectedValue;
                return setupitem;
            }
            set
            {
                string strDefaultText;
                string strAddDescription ;

                // Description, NumBits, Elements and CurUIValue of the item must already be
                // filled, since the checkboxes are built from them here.
                setupitem = value;

                DescriptionText.Text = setupitem.Description;

                strDefaultText = "Default = " + setupitem.UIDefaultValue();
                DescriptionText.ToolTip = strDefaultText;

                strAddDescription = "aktuell am Drucker: ";
                // zusaetzliche Beschreibung (zb bei Loader, Printhead ...)
                if (!string.IsNullOrEmpty(setupitem.AddDescription))
                    strAddDescription += setupitem.AddDescription;
                if (!string.IsNullOrEmpty(strAddDescription))
                    RootGrid.ToolTip = strAddDescription;

                // Setup Checkboxen generieren.
                for (int i = 0; i < setupitem.NumBits; i++)
                {
                    UserControlCheckbox newctrl = new UserControlCheckbox();
                    newctrl.SetText(setupitem.Elements[i].Text);
                    if ((setupitem.CurUIValue[setupitem.Elements[i].ByteIndex] &
                        setupitem.Elements[i].BitMask) != 0)
                        newctrl.SetCheckbox(true);
                    else
                        newctrl.SetCheckbox(false);
                    newctrl.Tag = (int)(i);

                    CheckboxPanel.Children.Add(newctrl);
                }
            }
        }


        // object = byte[]
        public object SelectedValue
        {
            get
            {
                byte[] byRet;
                UserControlCheckbox ctrl;
                int iIndx;

                // A fresh zeroed array sized like CurValue, so every bit without a checked box
                // comes out as 0.
                byRet = new byte[setupitem.CurValue.Length];
                
                for (int i = 0; i < CheckboxPanel.Children.Count; i++)
                {
                    // The exact type match skips any other kind of child in the panel.
                    if (CheckboxPanel.Children[i].GetType() == typeof(UserControlCheckbox))
                    {
                        ctrl = (UserControlCheckbox)CheckboxPanel.Children[i];
                        iIndx = (int)ctrl.Tag;
                        // For example, if only the element with ByteIndex 1 and BitMask 0x04 is
                        // checked, the result has byRet[1] = 0x04 and every other byte 0.
                        if (ctrl.GetCheckbox())
                            byRet[setupitem.Elements[iIndx].ByteIndex] |= (byte)setupitem.Elements[iIndx].BitMask;
                    }
                }
                return byRet;
            }
        }



        // UserControlItem mit Werten füllen, die zuvor am Printer eingelesen wurden
        public void SetCurrentPrinterValue()
        {
            // Restores the boxes from CurValue. Reading SetupItem overwrites CurValue with the UI
            // state, so this shows the values read from the printer only if SetupItem has not been
            // read since then.
            for (int i = 0; i < CheckboxPanel.Children.Count; i++)
            {
                if (CheckboxPanel.Children[i].GetType() == typeof(UserControlCheckbox))
                {
                    UserControlCheckbox ctrl = (UserControlCheckbox)CheckboxPanel.Children[i];
                    int iIndx = (int)ctrl.Tag;
                    if ((setupitem.CurValue[setupitem.Elements[iIndx].ByteIndex] &
                        setupitem.Elements[iIndx].BitMask) != 0)
                        ctrl.SetCheckbox(true);
                    else
                        ctrl.SetCheckbox(false);
                }
            }
        }


        // UserControl mit Default-Werten des aktuellen Druckers füllen ( Std-Werte - zb nach SetFactoryDefaults in Execute() )
        public void SetFactoryPrinterValue()
        {
            // Works like SetCurrentPrinterValue but takes the bits from DefValue, and leaves
            // CurValue unchanged until SetupItem is read.
            for (int i = 0; i < CheckboxPanel.Children.Count; i++)
            {
                if (CheckboxPanel.Children[i].GetType() == typeof(UserControlCheckbox))
                {
                    UserControlCheckbox ctrl = (UserControlCheckbox)CheckboxPanel.Children[i];
                    int iIndx = (int)ctrl.Tag;
                    if ((setupitem.DefValue[setupitem.Elements[iIndx].ByteIndex] &
                        setupitem.Elements[iIndx].BitMask) != 0)
                        ctrl.SetCheckbox(true);
                    else
                        ctrl.SetCheckbox(false);
                }
            }
        }

    }
}
