/*
 * Holds a single byte array that callers can read and replace.
 */
namespace PrinterUpgrade {
	internal sealed class BufferHolder {
		private byte[] _payload;

		public byte[] Payload {
			get { return _payload; }
			set { _payload = value; }
		}
	}
}
