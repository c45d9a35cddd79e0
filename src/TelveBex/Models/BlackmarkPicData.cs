/*
 * Pairs a sensor bitmap with an optional top margin. Both start null, so a null margin means none
 * was set, and the class only holds the bitmap reference, never copying or disposing it.
 */
using System.Drawing;

namespace TelveBex.Models
{
	public class BlackmarkPicData
	{
		private int? m_TopMargin;
		/// <summary>
		/// Get or Set the top margin of the Blackmark sensor image
		/// </summary>
		public int? TopMargin
		{
			get { return m_TopMargin; }
			set { m_TopMargin = value; }
		}

		private Bitmap m_Picture = null;
		/// <summary>
		/// Get or Set the Blackmark Sensor image
		/// </summary>
		public Bitmap Picture
		{
			get { return m_Picture; }
			set { m_Picture = value; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public BlackmarkPicData()
		{
			TopMargin = null;
			Picture = null;
		}
	}
}
