/*
 * The setter keeps the caller's array reference as given and does not copy it.
 */
namespace TelveBex.Models.OptFeatItems
{
	public class OptFeatValueMV
	{
		private byte[] bufferData;

		public byte[] BufferData
		{
			get
			{
				return this.bufferData;
			}
			set
			{
				this.bufferData = value;
			}
		}

		public OptFeatValueMV()
		{
			// Empty rather than null, so Length works before any assignment.
			this.BufferData = new byte[0];
		}
	}
}
