/*
 * Describes one signal of the extended status reply: its byte and bit position, an identifier, two
 * texts and a severity from SignalFamilyTable. An entry is filled either from text through
 * AddByteBit, AddId and AddSignal, or from saved settings through Serialize_Load. Each text parser
 * logs through StatusLogger and returns false when its text cannot be parsed. Saved values are
 * keyed by field name plus the entry's index, so many entries can share one SerializationInfo.
 */
using PrinterUpgrade;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TelveBex.Models.StatusItems
{
	public class StatusBitInfo
	{
		/// <summary>
		/// These numeric values are the ones AddSignal reads from text: 0 is status, 1 is warning,
		/// 2 is error.
		/// </summary>
		public enum SignalFamilyTable
		{
			SIGNAL_STATUS = 0,
			SIGNAL_WARNING = 1,
			SIGNAL_ERROR = 2
		};

		private int m_ByteRef;
		private int m_BitRef;
		private int m_Id;
		private string m_Description;
		private string m_AddDescription;
		private StatusBitInfo.SignalFamilyTable m_SignalFamily;

		public int ByteRef
		{
			get { return this.m_ByteRef; }
			set { this.m_ByteRef = value; }
		}
		public int BitRef
		{
			get { return this.m_BitRef; }
			set { this.m_BitRef = value; }
		}
		public int Id
		{
			get { return this.m_Id; }
			set { this.m_Id = value; }
		}
		public string Description
		{
			get { return this.m_Description; }
			set { this.m_Description = value; }
		}
		public string AddDescription
		{
			get { return this.m_AddDescription; }
			set { this.m_AddDescription = value; }
		}
		public StatusBitInfo.SignalFamilyTable SignalFamily
		{
			get { return this.m_SignalFamily; }
			set { this.m_SignalFamily = value; }
		}


		public StatusBitInfo()
		{
		}
		/// <summary>
		/// Takes every field directly; unlike AddByteBit, nothing here is checked.
		/// </summary>
		public StatusBitInfo(int _ByteRef, int _BitRef, int _Id, string _Description, string _AddDescription, StatusBitInfo.SignalFamilyTable s)
		{
			this.ByteRef = _ByteRef;
			this.BitRef = _BitRef;
			this.Id=_Id;
			this.Description = _Description;
			this.AddDescription = _AddDescription;
			this.SignalFamily = s;
		}



		#region SERIALIZABLE
		public void Serialize_Save(ref SerializationInfo info,
			ref StreamingContext ctxt,string strFileVersion,int iID)
		{
			// Keys take the form "ByteRef 0", "BitRef 0" and so on for entry 0; Serialize_Load
			// rebuilds them from the same index, so the names must stay identical in both methods.
			info.AddValue(String.Format("ByteRef {0}",iID), this.ByteRef);
			info.AddValue(String.Format("BitRef {0}",iID), this.BitRef);
			info.AddValue(String.Format("ID {0}",iID), this.Id);
			info.AddValue(String.Format("Description {0}",iID), this.Description,typeof(string));
			info.AddValue(String.Format("AddDescription {0}",iID), this.AddDescription,typeof(string));
			info.AddValue(String.Format("SignalFamily {0}",iID), this.SignalFamily);
		}
		
		public static StatusBitInfo Serialize_Load(SerializationInfo info, 
			StreamingContext ctxt,string strFileVersion,int iID)
		{
			StatusBitInfo lsbi = new StatusBitInfo();
			lsbi.ByteRef = (int)info.GetValue(String.Format("ByteRef {0}",iID), typeof(int));
			lsbi.BitRef = (int)info.GetValue(String.Format("BitRef {0}",iID), typeof(int));
			lsbi.Id = (int)info.GetValue(String.Format("ID {0}",iID), typeof(int));
			lsbi.Description = (string)info.GetValue(String.Format("Description {0}",iID), typeof(string));
			lsbi.AddDescription = (string)info.GetValue(String.Format("AddDescription {0}",iID), typeof(string));
			lsbi.SignalFamily = (StatusBitInfo.SignalFamilyTable)info.GetValue(String.Format("SignalFamily {0}",iID), typeof(StatusBitInfo.SignalFamilyTable));
			return lsbi;
        }   
		#endregion
		public bool AddSignal(string strSignal)
		{
			try
			{
				// The enum cast checks no range: "1" gives SIGNAL_WARNING, and a number such as 7
				// is stored as it is; only text that is not an integer ends in the catch.
				this.SignalFamily  =(StatusBitInfo.SignalFamilyTable)int.Parse(strSignal);
			}
			catch (Exception)
			{
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, String.Format("Error parsing the Signal from the ExtStatus data: {0}", strSignal));
				return false;
			}
			return true;
		}
		public bool AddId(string strByteBit)
		{
			try
			{
				this.Id = int.Parse(strByteBit);
			}
			catch (Exception)
			{
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, String.Format("Error parsing the idenity byte of the ExtStatus data: {0}", strByteBit));
				return false;
			}
			return true;
		}
		public bool AddByteBit(string strByteBit)
		{
			// Expects "byte|bit", for example "2|5", which gives ByteRef 2 and BitRef 5; "2" or
			// "2|5|1" is rejected by the length check.
			string [] strReply = strByteBit.Split('|');
			if(strReply == null)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, String.Format("Error parsing the ByteBit Description from the ExtStatus data: {0}",strByteBit));
				return false;
			}
			if(strReply.Length != 2)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, String.Format("Error parsing the ByteBit Description from the ExtStatus data: {0}",strByteBit));
				return false;
			}
			try
            {
                this.ByteRef = int.Parse(strReply[0]);
            }
			catch (Exception)
			{
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, String.Format("Error parsing the ByteRef from the ExtStatus data: {0}", strReply[0]));
				return false;
			}
			// ByteRef is already stored when this parse runs, so a failure here leaves the entry
			// with the new byte and its old bit.
			try
            {
                this.BitRef = int.Parse(strReply[1]);
            }
			catch (Exception)
			{
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Error parsing the BitRef from the ExtStatus data: {0}",strReply[1]));
				return false;
			}
			return true;
		}

	}
}
