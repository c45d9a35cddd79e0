/*
 * Code-only grid that shows a list of setup items, one auto-sized row per item, each row holding
 * the editing control for the item's kind (list, numeric, checkboxes or text). Every item keeps its
 * control in Ui and its row in UiRow. GetSetupItems reads each control back, which commits the
 * shown value into the item; the value setters refill every control but a text box from the item's
 * current or default value and, when asked, clear the border that marks a faulty value.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TelveBex.Models;

namespace TelveBex.Views
{
    public class SetupItemPanel : Grid
    {
        private readonly List<SetupItemType> items = new List<SetupItemType>();

        public void SetSetupItems(SetupItemType[] setupItems)
        {
            ClearItems();
            for (int i = 0; i < setupItems.Length; i++)
            {
                SetupItemType item = setupItems[i];
                UIElement ctrl;
                if (item is SetupItemTypeList)
                    ctrl = new UserControlDataTypeList { SetupItem = (SetupItemTypeList)item };
                else if (item is SetupItemTypeNumeric)
                    ctrl = new UserControlDataTypeNumeric { SetupItem = (SetupItemTypeNumeric)item };
                else if (item is SetupItemTypeCheckboxes)
                    ctrl = new UserControlDataTypeCheckboxes { SetupItem = (SetupItemTypeCheckboxes)item };
                else if (item is SetupItemTypeString)
                    ctrl = new UserControlDataTypeString { SetupItem = (SetupItemTypeString)item };
                else
                    continue;

                RowDefinition row = new RowDefinition { Height = GridLength.Auto };
                RowDefinitions.Add(row);
                Grid.SetRow(ctrl, RowDefinitions.Count - 1);
                Children.Add(ctrl);
                item.Ui = ctrl;
                item.UiRow = row;
                items.Add(item);
            }
        }

        public SetupItemType[] GetSetupItems()
        {
            List<SetupItemType> ret = new List<SetupItemType>();
            foreach (SetupItemType item in items)
            {
                if (item.Ui is UserControlDataTypeList)
                    ret.Add(((UserControlDataTypeList)item.Ui).SetupItem);
                else if (item.Ui is UserControlDataTypeNumeric)
                    ret.Add(((UserControlDataTypeNumeric)item.Ui).SetupItem);
                else if (item.Ui is UserControlDataTypeCheckboxes)
                    ret.Add(((UserControlDataTypeCheckboxes)item.Ui).SetupItem);
                else if (item.Ui is UserControlDataTypeString)
                    ret.Add(((UserControlDataTypeString)item.Ui).SetupItem);
            }
            return ret.ToArray();
        }

        public void SetFactoryPrinterValues(bool bCleanBorder)
        {
            foreach (SetupItemType item in items)
            {
                if (item.Ui is UserControlDataTypeList)
                    ((UserControlDataTypeList)item.Ui).SetFactoryPrinterValue();
                else if (item.Ui is UserControlDataTypeNumeric)
                    ((UserControlDataTypeNumeric)item.Ui).SetFactoryPrinterValue();
                else if (item.Ui is UserControlDataTypeCheckboxes)
                    ((UserControlDataTypeCheckboxes)item.Ui).SetFactoryPrinterValue();
                if (bCleanBorder)
                    CleanBorder(item);
            }
        }

        public void SetCurrentPrinterValues(bool bCleanBorder)
        {
            foreach (SetupItemType item in items)
            {
                if (item.Ui is UserControlDataTypeList)
                    ((UserControlDataTypeList)item.Ui).SetCurrentPrinterValue();
                else if (item.Ui is UserControlDataTypeNumeric)
                    ((UserControlDataTypeNumeric)item.Ui).SetCurrentPrinterValue();
                else if (item.Ui is UserControlDataTypeCheckboxes)
                    ((UserControlDataTypeCheckboxes)item.Ui).SetCurrentPrinterValue();
                if (bCleanBorder)
                    CleanBorder(item);
            }
        }

        public void ClearItems()
        {
            Children.Clear();
            RowDefinitions.Clear();
            items.Clear();
        }

        /// <summary>
        /// Drops the fault marks of the item and the border drawn around its control.
        /// </summary>
        private static void CleanBorder(SetupItemType item)
        {
            item.ErrorSystemFound = false;
            item.ErrorValueFound = false;
            ((Control)item.Ui).BorderThickness = new Thickness(0);
        }
    }
}
