/*
 * Keeps the table that maps each byte and bit of a printer status reply to a StatusBitInfo entry,
 * together with the reply length in bytes and a StatusWayPorts setting. Entries arrive one at a
 * time or in a list through AddStatusBitInfo, which refuses bytes beyond NumBytesStatus and lets a
 * new entry replace an older one at the same position, so NumBytesStatus must be set before
 * entries are added. GetOnlyBitsAvailable walks every bit position of the reply in order and
 * returns the first entry found for each. Serialize_Save and Serialize_Load write and read the
 * same keys in the same order.
 */
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TelveBex.Models.StatusItems
{
	public class StatusInfoExtData
	{
		/// <summary>
		/// Length of the status reply in bytes; also the upper bound for the ByteRef that
		/// AddStatusBitInfo accepts and the range that GetOnlyBitsAvailable scans.
		/// </summary>
		public int NumBytesStatus;

		private StatusBitInfo[] m_StatusBitDescription;
		private StatusWayPorts m_StatusPorts;

		public StatusBitInfo[] StatusBitDescription
		{
			get { return this.m_StatusBitDescription; }
			set { this.m_StatusBitDescription = value; }
		}
		public StatusWayPorts StatusPorts
		{
			get { return this.m_StatusPorts; }
			set { this.m_StatusPorts = value; }
		}

		public StatusInfoExtData()
		{
			this.StatusPorts = new StatusWayPorts(1);
			this.Init();
		}
		public void Init()
		{
			this.StatusBitDescription = new StatusBitInfo[0];
		}

		#region SERIALIAZABLE
		public void Serialize_Save(ref SerializationInfo info,ref StreamingContext ctxt,string strFileVersion)
		{
			info.AddValue(String.Format( "NumBytsStatus"), this.NumBytesStatus);
			info.AddValue(String.Format( "StatusBitCount"), this.StatusBitDescription.Length);
			for(int iIndex = 0; iIndex < this.StatusBitDescription.Length; iIndex++)
			{
				this.StatusBitDescription[iIndex].Serialize_Save(ref info,ref ctxt,strFileVersion,iIndex);
			}
			this.StatusPorts.Serialize_Save(ref info,ref ctxt,strFileVersion,"WayPort");
		}   

		public static StatusInfoExtData Serialize_Load( SerializationInfo info, StreamingContext ctxt,string strFileVersion)
		{
			int iNumBits;
			StatusInfoExtData si = new StatusInfoExtData();

			si.NumBytesStatus = (int)info.GetValue( "NumBytsStatus", typeof(int));
			iNumBits = (int)info.GetValue( "StatusBitCount", typeof(int));
			// Entry keys carry their array index, so the count read here must match the one
			// written by Serialize_Save.
			si.StatusBitDescription = new StatusBitInfo[iNumBits];
			for(int iIndex = 0; iIndex < iNumBits; iIndex++)
			{
				si.StatusBitDescription[iIndex] = StatusBitInfo.Serialize_Load( info, ctxt,strFileVersion,iIndex);
			}
			si.StatusPorts = StatusWayPorts.Serialize_Load( info, ctxt,strFileVersion,"WayPort");
			return si;
		}   

		#endregion

		public void SetStatusPorts(int swp)
		{
			this.StatusPorts = new StatusWayPorts(swp);
		}
		public StatusBitInfo[] GetOnlyBitsAvailable()
		{
			List<StatusBitInfo> LstToReturn = new List<StatusBitInfo>();

			// Bytes are numbered from 1 and bits from 0 to 7; with NumBytesStatus 2 the walk
			// covers byte 1 bits 0-7, then byte 2 bits 0-7, so an entry with ByteRef 3 or BitRef 8
			// is never returned.
			int iByteNum = 1;
			int iBitNum = 0;
			for(int l_iBit = 0; l_iBit < (this.NumBytesStatus*8); l_iBit++)
			{
				foreach (StatusBitInfo sbi in this.StatusBitDescription)
				{
					if(sbi.ByteRef == iByteNum) //test if this bit is desired
					   if(sbi.BitRef == iBitNum)
					   {
						   LstToReturn.Add(sbi); //it is a desired bit. Then include it in the response list.
						   break;
					   }
				}
				iBitNum++;
				if(iBitNum == 8)
				{
					iBitNum = 0;
					iByteNum++;
				}
			}

			return LstToReturn.ToArray();
		}
		public bool AddStatusBitInfoList(StatusBitInfo[] sbilist)
		{
			for(int i = 0; i < sbilist.Length; i++)
			{
				this.AddStatusBitInfo(sbilist[i]);
			}
			// Returns true even when some entries were refused.
			return true;
		}
		public bool AddStatusBitInfo(StatusBitInfo sbi)
		{
			// While NumBytesStatus is still 0, every entry with a positive ByteRef is refused
			// here.
			if (sbi.ByteRef > this.NumBytesStatus)
                return false;

			List<StatusBitInfo> l_temp = new List<StatusBitInfo>();
			l_temp.AddRange(this.m_StatusBitDescription);
			for(int i = 0; i < l_temp.Count; i++)
			{
				StatusBitInfo temp_sbi = l_temp[i];
				if(temp_sbi.ByteRef == sbi.ByteRef) //if it is equal to the one we are trying to add we will remove so we can readd below
					if(temp_sbi.BitRef == sbi.BitRef)
						l_temp.RemoveAt(i);
			}
			l_temp.Add(sbi);
			this.m_StatusBitDescription = l_temp.ToArray();
			return true;
		}
	}
}
