/*
 * Keeps the printer's general status description: the status ports as a StatusWayPorts, a 32-bit
 * mask of the status bits the printer supports, and the StatusBitInfo entries that describe them.
 * Bit n of the mask stands for byte n / 8 + 1 and bit n % 8 of the status reply, the numbering
 * StatusBitInfo uses. GetOnlyBitsAvailable returns, in bit order, the entry of every supported
 * bit. Serialize_Save and Serialize_Load write and read the same keys; the entries are stored
 * under negative indices so they never meet the extended status entries in the same
 * SerializationInfo.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelveBex.Models.StatusItems
{
	public class StatusInfoGenData
	{
		private StatusBitInfo[] m_StatusBitDescription;
		private StatusWayPorts m_StatusPorts;
		private ulong m_StatusBitMaskSupported;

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
		public ulong StatusBitMaskSupported
		{
			get { return this.m_StatusBitMaskSupported; }
			set { this.m_StatusBitMaskSupported = value; }
		}

		public StatusInfoGenData()
		{
			this.StatusPorts = new StatusWayPorts(1);
			this.StatusBitDescription = new StatusBitInfo[0];
		}

		#region SERIALIAZABLE
		public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
		{
			info.AddValue("GenStatusBitMask", this.StatusBitMaskSupported);
			info.AddValue("GenStatusBitCount", this.StatusBitDescription.Length);
			for (int iIndex = 0; iIndex < this.StatusBitDescription.Length; iIndex++)
			{
				this.StatusBitDescription[iIndex].Serialize_Save(ref info, ref ctxt, strFileVersion, -1 - iIndex);
			}
			this.StatusPorts.Serialize_Save(ref info, ref ctxt, strFileVersion, "GenWayPort");
		}

		public static StatusInfoGenData Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
		{
			StatusInfoGenData si = new StatusInfoGenData();

			si.StatusBitMaskSupported = (ulong)info.GetValue("GenStatusBitMask", typeof(ulong));
			int iNumBits = (int)info.GetValue("GenStatusBitCount", typeof(int));
			si.StatusBitDescription = new StatusBitInfo[iNumBits];
			for (int iIndex = 0; iIndex < iNumBits; iIndex++)
			{
				si.StatusBitDescription[iIndex] = StatusBitInfo.Serialize_Load(info, ctxt, strFileVersion, -1 - iIndex);
			}
			si.StatusPorts = StatusWayPorts.Serialize_Load(info, ctxt, strFileVersion, "GenWayPort");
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

			for (int l_iBit = 0; l_iBit < 32; l_iBit++)
			{
				if ((this.StatusBitMaskSupported & (1UL << l_iBit)) == 0)
					continue;
				foreach (StatusBitInfo sbi in this.StatusBitDescription)
				{
					if (sbi.ByteRef == (l_iBit / 8) + 1 && sbi.BitRef == l_iBit % 8)
					{
						LstToReturn.Add(sbi);
						break;
					}
				}
			}

			return LstToReturn.ToArray();
		}

		/// <summary>
		/// An entry at the same byte and bit as an older one replaces it.
		/// </summary>
		public bool AddStatusBitInfoList(StatusBitInfo[] sbilist)
		{
			List<StatusBitInfo> l_temp = new List<StatusBitInfo>(this.m_StatusBitDescription);
			foreach (StatusBitInfo sbi in sbilist)
			{
				l_temp.RemoveAll(t => t.ByteRef == sbi.ByteRef && t.BitRef == sbi.BitRef);
				l_temp.Add(sbi);
			}
			this.m_StatusBitDescription = l_temp.ToArray();
			return true;
		}
	}
}
