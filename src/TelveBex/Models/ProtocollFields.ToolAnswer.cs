/*
 * Reads ListFields as one reply laid out in a fixed order: a header, a command id, then either
 * ACK/NACK or a command name, an item count, that many strings and a checksum field.
 * CreateToolAnswer walks the fields with a single advancing index, adds each field's FieldCksum
 * from the command id onward, and returns the strings only when the low byte of that sum equals
 * the final field. Every rejection is logged and yields null. CreateClassItem passes zeroed ref
 * counters and the optional protocol version to its other overload.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using TelveBex.Models;
using TelveBex.Tools;
using PrinterUpgrade;

namespace TelveBex.Models
{
    public partial class ProtocollFields
    {
        /// <summary>
        /// Read strictly by position, so the header, command id and command must be the first three
        /// entries.
        /// </summary>

        /// <summary>
        ///  Создает объект тулза-ответа по массиву полей ListFields.
        /// </summary>
        /// <returns>null - если объект не удалось создать, строковый массив, если это тулз считывания параметра, иначе null.</returns>
        public object CreateToolAnswer(ref ulong numErrors)
        {
            ProtocollFieldInfo field;
            int ind;
            ulong nCksum;
            ulong nItems;
            string[] strArr;
            object retObj;

            // Stays null on every early exit and is returned only after the checksum matches.
            retObj = null;
            nCksum = 0;
            ind = 0;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Разбор полей массива ListFields: ");

            // stx
            field = ListFields[ind++];
            // The header is checked but not added to the checksum; the sum starts with the command
            // id.
            if (field.FieldType != GenericConst.FieldDataType.FTYPE_STX)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Нет заголовка у протокола");
                return null;
            }
            //
            field = ListFields[ind++];
            if (field.FieldType != GenericConst.FieldDataType.FTYPE_VCMDID_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Нет cmdID у протокола");
                return null;
            }

            nCksum += field.FieldCksum;

            // Команда
            field = ListFields[ind++];
            //
            // Выходим, если это АСК
            //
            if (field.FieldType == GenericConst.FieldDataType.FTYPE_ACK)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Это АСК");
                return null;
            }
            if (field.FieldType == GenericConst.FieldDataType.FTYPE_NACK)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Это NACK");
                return null;
            }

            // Разбор полей протокола
            //
            string cmd;

            // The command field's checksum is added even though the item count is not yet known.
            cmd = field.FieldValueStr;
            nCksum += field.FieldCksum;

            // This is a substring match, so any command value that contains the ReadNumItem
            // description is accepted.
            if (cmd.IndexOf(GenericConst.ToolId.ReadNumItem.ToDescription()) == -1)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Команда " + cmd + " не обрабатывается");
                return null;
            }

            field = ListFields[ind++];
            if (field.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                // Интерпретация ошибочна
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Интерпретация ошибочна");
                return null;
            }

            // A negative count turns into a huge unsigned value here, for example -1 becomes
            // 18446744073709551615, so the next check rejects it.
            nItems = (ulong)field.FieldValueInt;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("Размер массива {0}", nItems));

            // At least one field must remain after the items for the checksum. With 8 fields and
            // ind at 4, a count of 3 passes and a count of 4 is rejected.
            if (nItems >= (ulong)(ListFields.Count - ind))
            {
                // Интерпретация ошибочна
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Интерпретация ошибочна");
                return null;
            }

            nCksum += field.FieldCksum;
            strArr = new string[nItems];
            // The cast to int cannot overflow because nItems is already smaller than the field
            // count.
            for (int i = 0; i < (int)nItems; i++)
            {
                field = ListFields[ind++];
                if (field.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                {
                    // Интерпретация ошибочна
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Интерпретация ошибочна");
                    return null;
                }
                strArr[i] = field.FieldValueStr;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("Item {0}: {1}", i + 1, field.FieldValueStr));

                nCksum += field.FieldCksum;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Разбор закончен ");
            // The array is kept but is not returned until the checksum field has been verified.
            retObj = strArr;

            // КС
            field = ListFields[ind++];
            // The checksum must be an integer field, and it comes right after the last item.
            if (field.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Нет КС у протокола");
                return null;
            }

            // Only the low byte of the sum is compared. For example, a sum of 0x1A3 gives 0xA3, so
            // the field must hold 163.
            ulong assemblyCheckSum = nCksum & 0xFF;

            if (field.FieldValueInt == (long)assemblyCheckSum)
                return retObj;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Ошибка верификации КС");
            return null;
        }


        /// <summary>
        ///  Создает объект класса по массиву полей ListFields.
        /// </summary>
        /// <returns>null - если объект не удалось создать иначе объект класса - потомка PacketProt.</returns>
        public object CreateClassItem(ProtocollVersion protVersion = null)
        {
            ulong numSystemErrors, numValueErrors;

            numSystemErrors = 0;
            numValueErrors = 0;

            // Both counters start at zero and their changed values are discarded, so callers of
            // this overload only get the created object or null.
            return CreateClassItem(ref numSystemErrors, ref numValueErrors, protVersion);
        }
    }
}
