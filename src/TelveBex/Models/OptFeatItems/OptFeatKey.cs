/*
 * Holds the byte key used to talk to the printer; the setter stores the caller's array reference
 * as given.
 */
namespace TelveBex.Models.OptFeatItems
{
    public class OptFeatKey
    {
        private byte[] _communicationKey;
        #region Get/Set
        public byte[] CommunicationKey
        {
            get
            {
                return _communicationKey;
            }
            set
            {
                _communicationKey = value;
            }
        }
        #endregion

        public OptFeatKey()
        {
            // Starts as an empty array rather than null.
            this.CommunicationKey = new byte[] { }; //设定通讯秘钥
        }
    }
}
