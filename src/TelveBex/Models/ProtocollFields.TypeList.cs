/*
 * Reads one selectable setup item from the parsed protocol field list, starting at the caller's
 * index and taking fields in a fixed order, with each field's type checked before use. The
 * checksum of each accepted field is added to the caller's running total. The index, the checksum
 * and both error counters are passed by ref, so the caller carries on from where this read
 * stopped. The item's entries get values numbered upward from a first value, and the default and
 * current values are checked against those numbers. A value that matches no entry is counted, and
 * it is also marked on the item when FeatureFlags.FlagFive is set.
 */
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using Custom.Tools.APIProxy.Message;
using PrinterUpgrade;
using System.Collections.Generic;

namespace TelveBex.Models
{
    public partial class ProtocollFields
    {
        /// <summary>
        /// Extracting ID info Type list
        /// </summary>
        public object ExtractIDInfo_TypeList(ref int iIndexField, ref ulong lCalcCkeckSum, ref ulong numSystemErrors, ref ulong numValueErrors, ProtocollVersion protVersion)
        {
            // Every path returns, either null on a wrong field type or the built item.
            while (true)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Extracting IDInfo_TypeList protocol field");

                // The index moves forward before the type check, so on a null return iIndexField
                // already points past the rejected field, and that field's checksum has not been
                // added.
                ProtocollFieldInfo protocollFieldInfo = ListFields[iIndexField++];
                if (protocollFieldInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "IDInfo EnumType List: Sanity check field type 'String val '  failed!");
                    return null;
                }
                SetupItemTypeList setupItemTypeList = new SetupItemTypeList();
                setupItemTypeList.Description = protocollFieldInfo.FieldValueStr;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("The description is {0}", setupItemTypeList.Description));

                lCalcCkeckSum += protocollFieldInfo.FieldCksum;
                protocollFieldInfo = ListFields[iIndexField++];
                if (protocollFieldInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "IDInfo EnumType List: Sanity check field type 'VInt val '  failed!");
                    return null;
                }
                // Only whether this count is zero matters here; the number of entries actually
                // read comes from the later count field.
                ulong lValuesCount = (ulong)protocollFieldInfo.FieldValueInt;
                lCalcCkeckSum += protocollFieldInfo.FieldCksum;
                // A zero count means the item has no additional description field.
                if (lValuesCount != 0)
                {
                protocollFieldInfo = ListFields[iIndexField++];
                if (protocollFieldInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "IDInfo EnumType List: Sanity check field type 'AddDescription '  failed!");
                    return null;
                }
                setupItemTypeList.AddDescription = protocollFieldInfo.FieldValueStr;
                lCalcCkeckSum += protocollFieldInfo.FieldCksum;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("The addDescription is :{0}", setupItemTypeList.AddDescription));
                }

                protocollFieldInfo = ListFields[iIndexField++];
                if (protocollFieldInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "IDInfo EnumType List: Sanity check field type 'VInt val '  failed!");
                    return null;
                }
                setupItemTypeList.FirstValue = protocollFieldInfo.FieldValueInt;
                // Kept as a local so each entry's value can be worked out as the first value plus
                // the entry's position.
                int iFirstValue = protocollFieldInfo.FieldValueInt;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("The firstValue is :{0}", setupItemTypeList.FirstValue));

                lCalcCkeckSum += protocollFieldInfo.FieldCksum;
                protocollFieldInfo = ListFields[iIndexField++];
                if (protocollFieldInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "IDInfo EnumType List: Sanity check field type 'DefaultVal '  failed!");
                    return null;
                }
                setupItemTypeList.DefaultValue = protocollFieldInfo.FieldValueInt;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("The defaultValue is :{0}", setupItemTypeList.DefaultValue));

                lCalcCkeckSum += protocollFieldInfo.FieldCksum;
                protocollFieldInfo = ListFields[iIndexField++];
                if (protocollFieldInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "IDInfo EnumType List: Sanity check field type 'CurrentVal '  failed!");
                    return null;
                }
                setupItemTypeList.CurrentValue = protocollFieldInfo.FieldValueInt;
                // The current value and its UI copy both start from this field; only CurrentValue
                // is replaced later if it matches no entry.
                setupItemTypeList.CurrentUIValue = protocollFieldInfo.FieldValueInt;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("The values from UI and core are:\nNew cnanel :{0}\nUpdate cnanel{0}", setupItemTypeList.CurrentValue));

                lCalcCkeckSum += protocollFieldInfo.FieldCksum;
                protocollFieldInfo = ListFields[iIndexField++];
                if (protocollFieldInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "IDInfo EnumType List: Sanity check field type 'VInt val '  failed!");
                    return null;
                }
                ulong VTypeListCount = (ulong)protocollFieldInfo.FieldValueInt;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("Get the count of ValueAdvisList :({0})", VTypeListCount));

                lCalcCkeckSum += protocollFieldInfo.FieldCksum;
                // These are set while entries are read, so the default and current values are
                // checked only against values that actually appear in the list.
                bool bDefaultValueFound = false;
                bool bCurrentValueFound = false;

                // Each entry is one string field. With FirstValue 3 and a count of 4, the entries
                // get the values 3, 4, 5 and 6. A count of zero adds no entries and leaves both
                // flags false.
                for (ulong j = 0; j < VTypeListCount; j++)
                {
                    protocollFieldInfo = ListFields[iIndexField++];
                    if (protocollFieldInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "IDInfo EnumType List: Sanity check field type 'Description '  failed!");
                        return null;
                    }
                    //add the item
                    int iValue = iFirstValue + (int)j;
                    setupItemTypeList.AddItem(protocollFieldInfo.FieldValueStr, iValue);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("IDInfo EnumType List value {0} : {1}", setupItemTypeList.FirstValue + (int)j, protocollFieldInfo.FieldValueStr));

                    // A value equal to both the default and the current value sets both flags.
                    // With the entries above, a default of 5 is found but a current value of 9 is
                    // not.
                    if (iValue == setupItemTypeList.DefaultValue)
                    {
                        bDefaultValueFound = true;
                    }
                    if (iValue == setupItemTypeList.CurrentValue)
                    {
                        bCurrentValueFound = true;
                    }
                    lCalcCkeckSum += protocollFieldInfo.FieldCksum;
                }

                // An unmatched current value adds to numValueErrors. With FlagFive set, the
                // example current value of 9 is replaced by the default of 5 and ErrorValueFound
                // marks the item; without the flag the item keeps 9.
                if (!bCurrentValueFound)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("IDInfo EnumType List: Sanity error: currentValue does not match any value :  firstvalue<=currentvalue<=firstvalue+valueCount ", setupItemTypeList.CurrentValue));
                    numValueErrors += 1;
                    if (FeatureFlags.FlagFive)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "IDInfo EnumType List: Sanity error: non-existing current value. Currentvalue set equal to default");
                        setupItemTypeList.ErrorValueFound = true;
                        setupItemTypeList.CurrentValue = setupItemTypeList.DefaultValue;
                    }
                }

                // An unmatched default adds to numSystemErrors rather than numValueErrors, and
                // unlike the current value it is never replaced; with FlagFive set,
                // ErrorSystemFound only marks the item.
                if (!bDefaultValueFound)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("IDInfo EnumType List: Sanity error: defaultValue does not match any value :  firstvalue<=defaultvalue<=firstvalue+valueCount ", setupItemTypeList.DefaultValue));
                    numSystemErrors += 1;
                    if (FeatureFlags.FlagFive)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Not found a description of the value!");
                        setupItemTypeList.ErrorSystemFound = true;
                    }
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "IDInfo_TypeList protocol field extracted");
                // The result is typed as object: callers get a SetupItemTypeList on success or
                // null on any field type mismatch, and the error counters have already been
                // updated for unmatched values.
                return setupItemTypeList;
            }
        }
    }
}
