/*
 * Parses one setup item from a flat list of already split protocol fields, walking them with a
 * single cursor in a fixed order: start marker, command id, setup id, link count, one triple per
 * link, value type, type-specific fields and a closing checksum. Each field after the start marker
 * adds its FieldCksum to a running sum. The type-specific ExtractIDInfo methods receive the cursor
 * and the sum by reference, so both continue where this method stopped. The result is the object
 * built for the type, stamped with type, id and links. Any mismatch logs a message and returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelveBex.Models
{
    /// <summary>
    /// Holds the parsed fields of one message. ListFields must be filled in wire order before
    /// CreateSetupItemType is called.
    /// </summary>
    public partial class ProtocollFields
    {

        /// <summary>
        /// Returns a SetupItemType as object, or null on a field of the wrong type, a bad
        /// comparison string, an unhandled type code or a checksum mismatch. Fields are read by
        /// index as they come, so ListFields must hold every field the format calls for.
        /// numSystemErrors and numValueErrors are only passed through to the type-specific parser.
        /// </summary>
        public object CreateSetupItemType(ref ulong numSystemErrors, ref ulong numValueErrors, ProtocollVersion protVersion)
        {
            int i_setup_pos = 0;
            // Cursor into ListFields. Every read post-increments it, and the type parsers advance
            // it further through ref.
            int num_pos=0;
            // Running sum of field checksums. Only its low byte is compared at the end, so bits
            // that carry above the first byte have no effect.
            ulong cksum_calc=0;
            ulong type = 0;
            ulong num_campos = 0;
            ulong setup_id = 0;
            object o = null;
            ProtocollFieldInfo cur_field;
            SetupItemLink temp_link;
            // Links are collected here first and are copied into the item only once the
            // type-specific object exists.
            List<SetupItemLink> list_links = new List<SetupItemLink>();

            PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.QueuedState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(1,  782118352, null, typeof(PrinterUpgrade.UsbPrnPort.DeviceInfo)));

            // Verificar solo 1 flag STX
            cur_field = ListFields[num_pos++];
            // The start marker is checked but not added to cksum_calc, so the sum covers only the
            // fields after it.
            if (cur_field.FieldType != GenericConst.FieldDataType.FTYPE_STX)
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Tools.ConsoleManager.DecodeTextObject(1145120015, null, 1));
                return null;
            }

            // ID CDG acción
            cur_field = ListFields[num_pos++];
            if (cur_field.FieldType != GenericConst.FieldDataType.FTYPE_VCMDID_VALUE)
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Tools.ConsoleManager.DecodeTextObject(1145120189, null, 1));
                return null;
            }
            // The command id is only type-checked. Its value is not kept, only its checksum.
            cksum_calc += cur_field.FieldCksum;

            // ID del setup
            cur_field = ListFields[num_pos++];
            if (cur_field.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 5,  1553387780));
                return null;
            }
            // FieldValueInt is cast to ulong, so a negative value wraps to a large id.
            setup_id = (ulong)cur_field.FieldValueInt;
            PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, string.Format(TelveBex.Tools.ConsoleManager.DecodeTextObject(1145125690, null, 5), setup_id));
            cksum_calc += cur_field.FieldCksum;

            // Comprobar el numero de campos
            cur_field = ListFields[num_pos++];
            if (cur_field.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 4,  1553387781));
                return null;
            }
            num_campos = (ulong)cur_field.FieldValueInt;
            PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, string.Format(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(0,  782116773, null, typeof(MoveVThumb)), num_campos));
            cksum_calc += cur_field.FieldCksum;

            // The count is cast back to int for the loop. A count of 0 reads no link fields. A
            // value that wraps to a negative int, such as -1 read as ulong.MaxValue, also skips
            // the loop.
            for (i_setup_pos = 0; i_setup_pos < (int)num_campos; i_setup_pos++)
            {
                // Each link points at the item being parsed through IdDst. IdSrc and ValueToCheck
                // come from the two fields that follow the comparison field.
                temp_link = new SetupItemLink();
                temp_link.IdDst = setup_id;

                // Comparaciones
                cur_field = ListFields[num_pos++];
                string tag_found = null;
                string tag_not_found = null;

                // The comparison field is read as a string with no type check. If it contains the
                // marker, it is split on commas into a found tag and a not-found tag. Otherwise
                // the whole string is the found tag and there is no not-found tag.
                if (cur_field.FieldValueStr.IndexOf(TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(6L, 1070619586, 8, 3)) != -1)
                {
                    string[] vCompareTypes = cur_field.FieldValueStr.Split(new char[] { ',' });

                    // A marked value that splits into one part or three parts, such as "a,b,c",
                    // makes the whole item fail.
                    if (vCompareTypes.Length != 2)
                    {
                        PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, PrinterUpgrade.UiHelpers.DecodeString(null, 5, 1108687802));
                        return null;
                    }
                    tag_found = vCompareTypes[0];
                    tag_not_found = vCompareTypes[1];
                }
                else
                    tag_found = cur_field.FieldValueStr;

                // The found tag picks both operations. The first marker gives HIDE when found and
                // SHOW otherwise, and the second gives DISABLE and SHOW. Anything else gives SHOW
                // and HIDE.
                if (tag_found.IndexOf(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 4, 1553389044)) != -1)
                {
                    temp_link.ViewFoundOp = MainWindow.ViewOperation.HIDE;
                    temp_link.ViewFailOp = MainWindow.ViewOperation.SHOW;
                }
                else
                    if (tag_found.IndexOf(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(4, 782118243, null, typeof(PrinterUpgrade.BitSourceType.PrinterTypeMarker))) != -1)
                {
                    temp_link.ViewFoundOp = MainWindow.ViewOperation.DISABLE;
                    temp_link.ViewFailOp = MainWindow.ViewOperation.SHOW;
                }
                else
                {
                    temp_link.ViewFoundOp = MainWindow.ViewOperation.SHOW;
                    temp_link.ViewFailOp = MainWindow.ViewOperation.HIDE;
                }

                // The fail operation is chosen again from the not-found tag and replaces the one
                // set above. Without a second tag it is always SHOW, so a plain SHOW rule ends up
                // SHOW in both cases. Otherwise the first marker gives HIDE, the second gives
                // SHOW, and anything else gives DISABLE.
                if (tag_not_found == null)
                    temp_link.ViewFailOp = MainWindow.ViewOperation.SHOW;
                else
                    if (tag_not_found.IndexOf(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 1, 1553389041)) != -1)
                    temp_link.ViewFailOp = MainWindow.ViewOperation.HIDE;
                else
                if (tag_not_found.IndexOf(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(2, 782118245, null, typeof(PrinterUpgrade.PrinterUpgrader2.FirmwareVersionInfo))) != -1)
                    temp_link.ViewFailOp = MainWindow.ViewOperation.SHOW;
                else
                    temp_link.ViewFailOp = MainWindow.ViewOperation.DISABLE;

                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, string.Format(TelveBex.Tools.ConsoleManager.DecodeTextWide(689606445, 2, 13L), i_setup_pos + 1, temp_link.ViewFoundOp, temp_link.ViewFailOp));
                // Each of the three link fields adds its checksum, so a message with two links
                // contributes six terms to the sum.
                cksum_calc += cur_field.FieldCksum;

                // Campo ID Origen
                cur_field = ListFields[num_pos++];
                // Source id, checked as an integer and wrapped to ulong like the setup id.
                if (cur_field.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 7, 1553387782));
                    return null;
                }
                temp_link.IdSrc = (ulong)cur_field.FieldValueInt;
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, string.Format(TelveBex.Tools.ConsoleManager.DecodeTextWide(689606647, 4, 0L), i_setup_pos + 1, temp_link.IdSrc));
                cksum_calc += cur_field.FieldCksum;

                // Valor a comparar
                cur_field = ListFields[num_pos++];
                if (cur_field.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                    return null;
                }
                // ValueToCheck keeps the signed value, unlike the ids.
                temp_link.ValueToCheck = cur_field.FieldValueInt;
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, string.Format(TelveBex.Tools.ConsoleManager.DecodeTextObject(1145125673, null, 8), i_setup_pos + 1, temp_link.ValueToCheck));
                // A link is added only after all three of its fields have passed. A failure on any
                // later link returns null and drops the whole list.
                list_links.Add(temp_link);
                cksum_calc += cur_field.FieldCksum;
            }

            // Tipo de setup
            cur_field = ListFields[num_pos++];
            // Type code, read after all links, selects the parser for the remaining fields.
            if (cur_field.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 5, 1553387780));
                return null;
            }
            type = (ulong)cur_field.FieldValueInt;
            PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, string.Format(TelveBex.Tools.ConsoleManager.DecodeTextWide(689606637, 1, 13L), type));
            cksum_calc += cur_field.FieldCksum;

            // Any code other than 1 to 5 matches no case, leaves o null and makes the item fail
            // below.
            switch (type)
            {
                // Tipo lista
                case 1:
                    PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 5,  1553389041));

                    // The parser reads its own fields from num_pos onward and adds their
                    // checksums. When it returns, the cursor must point at the checksum field.
                    o = ExtractIDInfo_TypeList(ref num_pos, ref cksum_calc, ref numSystemErrors, ref numValueErrors, protVersion);
                    break;
                // Tipo numerico
                case 2:
                    PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(4, 1734061799, null));
                    o = ExtractIDInfo_TypeNumeric(ref num_pos, ref cksum_calc, ref numSystemErrors, ref numValueErrors, protVersion);
                    break;
                // Tipo string
                case 4:
                    PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, TelveBex.Tools.ConsoleManager.DecodeTextObject(1145125647, null, 1));

                    o = ExtractIDInfo_TypeString(ref num_pos, ref cksum_calc, ref numSystemErrors, ref numValueErrors, protVersion);
                    break;
                // Tipo checkboxes
                case 5:
                    PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 4, 40859656, null));

                    o = ExtractIDInfo_TypeCheckboxes(ref num_pos, ref cksum_calc, ref numSystemErrors, ref numValueErrors, protVersion);
                    break;
                // Tipo fecha-hora
                case 3:
                    PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(7,  782116820, null, typeof(TelveBex.Windows.FontList.PrintFontDelegate)));

                    o = ExtractIDInfo_TypeDateTime(ref num_pos, ref cksum_calc, ref numSystemErrors, ref numValueErrors, protVersion);
                    break;
            }

            // Null here means either an unknown type code or a failure inside the type parser.
            // Only codes 1 to 5 get past this point, so the byte cast of type below loses nothing.
            if (o == null)
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(3, 1734061727, null));
                return null;
            }

            (o as SetupItemType).Type = (byte)type;
            (o as SetupItemType).Id = setup_id;

            // ListLinks is assigned a new list only when at least one link was read. With a count
            // of 0 it is left as the type parser set it.
            if (list_links != null && list_links.Count() > 0)
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, string.Format(TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(9L, 1070617450, 7, 15), list_links.Count()));
                (o as SetupItemType).ListLinks = new List<SetupItemLink>();

                for (i_setup_pos = 0; i_setup_pos < list_links.Count(); i_setup_pos++)
                {
                    (o as SetupItemType).ListLinks.Add(list_links[i_setup_pos]);
                }
            }
            // Comprobamos el checksum
            cur_field = ListFields[num_pos++];
            // The last field holds the expected checksum. It must equal the low byte of the sum of
            // every field checksum after the start marker, including those the type parser added.
            // For example, a sum of 0x1F3 (499) expects 0xF3 (243). The item is fully built before
            // this check, so a mismatch discards it.
            if (cur_field.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
                return null;
            }

            // Comprobar que el total calculado coincide con el campo cksum interno del último campo
            if (cur_field.FieldValueInt != (long)(cksum_calc&0xff))
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.App.DecryptString(8, '\u0094', 8, 1812920880));
                return null;
            }

            // Devolver el campo creado.
            PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.QueuedState, TelveBex.App.DecryptString(3, 'ü', 0, 1812918831));
            // Reached only when every field and the checksum have matched. num_pos is local, so
            // the caller cannot see how many fields were consumed.
            return o;

        }
    }
}
