/*
 * Models one printer setting as a base class whose virtual members let subclasses compare, show,
 * check and print their own values, while the static helpers group many settings by Id. Equals
 * runs cheap checks on Id, Type and runtime type before it hands off to the overridable IsEqual.
 * SortLikeUI creates empty lists and lets DistributeSetupItemType fill them by Id range. It then
 * joins the lists in the settings screen's group order into a new array and leaves the input array
 * unchanged.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Windows;
using TelveBex.Tools;
using TelveBex.Views;
using PrinterUpgrade;

namespace TelveBex.Models
{
	public class SetupItemType:IEquatable<SetupItemType>
	{
		private string description;
		private string addDescription;
		private ulong id;
		private byte type;
		private UIElement ui;
		private RowDefinition uiRow;
		private List<SetupItemLink> listLinks;
		private bool errorSystemFound = false;
		private bool errorValueFound = false;

		public string Description { get { return description; } set { description = value; } }
		public string AddDescription { get { return addDescription; } set { addDescription = value; } }
		public ulong Id { get { return id; } set { id = value; } }
		public byte Type { get { return type; } set { type = value; } }
		public UIElement Ui { get { return ui; } set { ui = value; } }
		public RowDefinition UiRow { get { return uiRow; } set { uiRow = value; } }
		public List<SetupItemLink> ListLinks { get { return listLinks; } set { listLinks = value; } }
		public bool ErrorSystemFound { get { return errorSystemFound; } set { errorSystemFound = value; } }
		public bool ErrorValueFound { get { return errorValueFound; } set { errorValueFound = value; } }



		/// <summary>
		/// Sets Type to 0 and gives an empty link list, so callers can add links at once;
		/// Description, AddDescription, Ui and UiRow stay null until assigned.
		/// </summary>
		public SetupItemType()
		{
			Type = 0;
			ListLinks = new List<SetupItemLink>();
			ErrorSystemFound = false;
			ErrorValueFound = false;
		}

		#region INTERFACE
		/// <summary>
		/// Logs once on entry, then tests null, Id, Type and exact runtime type. Two different
		/// subclasses with the same Id and Type are therefore unequal before IsEqual is asked. Only
		/// the IsEqual outcome gets a second log entry.
		/// </summary>
		public virtual bool Equals(SetupItemType other)
		{
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(8, 782118361, null, typeof(UIToolsButton.ToolKind)));

			if(other is null)
				return false;

			if(this.Id != other.Id)
				return false;

			if(this.Type != other.Type)
				return false;

			if(this.GetType() != other.GetType())
				return false;

			if(this.IsEqual(other) == false)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(3, 782117936, null, typeof(App)));
				return false;
			}

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, ConsoleManager.DecodeTextObject(1145122641, null, 5));
			return true;
		}

		/// <summary>
		/// The base reports equal, so a subclass that does not override this is compared by Id,
		/// Type and runtime type alone.
		/// </summary>
		public virtual bool IsEqual(object obj)
		{
			return true;
		}

		public virtual bool SameValue(object obj)
		{
			return false;
		}

		/// <summary>
		/// The base accepts no value and leaves strReason as the caller passed it.
		/// </summary>
		public virtual bool ValueIsCompatible(object obj, ref string strReason) 
		{
			return false;
		}

		/// <summary>
		/// A null result means the base has no value to show; subclasses supply the text for their
		/// own setting.
		/// </summary>
		public virtual string UIValue()
		{
			return null;
		}

		public virtual string UIDefaultValue()
		{
			return null;
		}

		/// <summary>
		/// The base never reports a change or a read-only setting, and its SetToDefaultValue does
		/// nothing.
		/// </summary>
		public virtual bool IsChanged()
		{
			return false;
		}

		public virtual ObjectToPrint[] GetPrintLine()
		{
			return null;
		}

		public virtual string CheckFieldValueIsCorrect()
		{
			return null;
		}

		public virtual bool IsReadOnlyParam()
		{
			return false;
		}

		public virtual void SetToDefaultValue()
		{
		}
		#endregion INTERFACE

		/// <summary>
		/// Uses the same ranges as the communication branches of DistributeSetupItemType, 1 to 100
		/// or 1000 to 10000 inclusive, so 0 and 101 give false.
		/// </summary>
		public static bool IsCommunicationID(ulong uid)
		{
			if(uid > 0 && uid <= 100)
				return true;
			else if(uid >= 1000 && uid <= 10000)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Puts each item into exactly one list, the first whose Id range matches. A null list
		/// silently drops the items of that group. arrIn and its elements must be non-null, because
		/// each element's Id is read. Items keep their input order within each list.
		/// </summary>
		public static void DistributeSetupItemType(SetupItemType[] arrIn, ref List<SetupItemType> comunicationFields, ref List<SetupItemType> printFields, ref List<SetupItemType> notchFields, ref List<SetupItemType> miscFields, ref List<SetupItemType> jalneniaFields, ref List<SetupItemType> jalneniaATBFields, ref List<SetupItemType> jalneniaBTPFields, ref List<SetupItemType> jalneniaRFIDFields)
		{
			for(int i = 0; i < arrIn.Length; i++)
			{
				SetupItemType singleElem = arrIn[i];
				/**************
				 * COMUNICATION
				 **************/
				if(singleElem.Id > 0 && singleElem.Id <= 100)
				{
					if(comunicationFields != null)
						comunicationFields.Add(singleElem);
				}
				else if(singleElem.Id >= 1000 && singleElem.Id <= 10000)
				{
					if(comunicationFields != null)
						comunicationFields.Add(singleElem);
				}
				/**************
				 * PRINT
				 **************/
				else if(singleElem.Id > 100 && singleElem.Id <= 200)
				{
					if(printFields != null)
						printFields.Add(singleElem);
				}
				else if(singleElem.Id >= 10001 && singleElem.Id <= 20000)
				{
					if(printFields != null)
						printFields.Add(singleElem);
				}
				/**************
				 * NOTCH
				 **************/
				else if(singleElem.Id > 200 && singleElem.Id <= 250)
				{
					if(notchFields != null)
						notchFields.Add(singleElem);
				}
				else if(singleElem.Id >= 20001 && singleElem.Id <= 25000)
				{
					if(notchFields != null)
						notchFields.Add(singleElem);
				}
				/**************
				 * JALNENIA
				 **************/
				else if(singleElem.Id > 65000 && singleElem.Id < 65201)
				{
					if(jalneniaFields != null)
						jalneniaFields.Add(singleElem);
				}
				else if(singleElem.Id > 65200 && singleElem.Id <= 65300)
				{
					if(jalneniaBTPFields != null)
						jalneniaBTPFields.Add(singleElem);
				}
				else if(singleElem.Id > 65300 && singleElem.Id <= 65350)
				{
					if(jalneniaRFIDFields != null)
						jalneniaRFIDFields.Add(singleElem);
				}
				else if(singleElem.Id > 65350 && singleElem.Id <= 65535)
				{
					if(jalneniaATBFields != null)
						jalneniaATBFields.Add(singleElem);
				}
				/**************
				 * MISC
				 **************/
				else
				{
					if(miscFields != null)
						miscFields.Add(singleElem);
				}
			}
		}

		/// <summary>
		/// Every list is created, so no group is dropped here, and each item appears exactly once
		/// in the result.
		/// </summary>
		public static SetupItemType[] SortLikeUI(SetupItemType[] arrIn)
		{
			List<SetupItemType> cFields = new List<SetupItemType>();
			List<SetupItemType> pFields = new List<SetupItemType>();
			List<SetupItemType> nFields = new List<SetupItemType>();
			List<SetupItemType> jalneniaFields = new List<SetupItemType>();
			List<SetupItemType> miscFields = new List<SetupItemType>();

		#region New
			List<SetupItemType> jalneniaATBFields = new List<SetupItemType>();
			List<SetupItemType> jalneniaBTPFields = new List<SetupItemType>();
			List<SetupItemType> jalneniaRFIDFields = new List<SetupItemType>();

			DistributeSetupItemType(arrIn, ref cFields, ref pFields, ref nFields, ref miscFields, ref jalneniaFields, ref jalneniaATBFields, ref jalneniaBTPFields, ref jalneniaRFIDFields);

			// The output order differs from the parameter order of DistributeSetupItemType:
			// general jalnenia, then BTP, RFID and ATB, with misc last. For Ids 300, 5, 65400 and 150
			// the result is 5, 150, 65400, 300.
			List<SetupItemType> tmpRet = new List<SetupItemType>();
			tmpRet.AddRange(cFields.ToArray());
			tmpRet.AddRange(pFields.ToArray());
			tmpRet.AddRange(nFields.ToArray());
			tmpRet.AddRange(jalneniaFields.ToArray());
			tmpRet.AddRange(jalneniaBTPFields.ToArray());
			tmpRet.AddRange(jalneniaRFIDFields.ToArray());
			tmpRet.AddRange(jalneniaATBFields.ToArray());
			tmpRet.AddRange(miscFields.ToArray());

			return tmpRet.ToArray();
		#endregion New
		}
	}
}
