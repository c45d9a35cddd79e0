/*
 * Holds a licence status reply. Several properties keep no value of their own. Instead they read
 * and write members of the base response (Timestamp, FileVersion, Detail) or of a StatusTextState
 * instance. Setting BurnTimeStamp therefore changes Timestamp, FeaturePrnSetCode changes
 * FileVersion, and FeatDeviceCode changes Detail. Code that reads the base members sees the same
 * values.
 */
using System;

namespace Custom.Tools.APIProxy.Message
{
    public class GetStatusBaseResponse : Custom.Tools.APIProxy.Message.BaseResponse
    {
        /// <summary>
        /// Created with the object, so IsUsed and DeviceSN always have a holder to read from and
        /// write to.
        /// </summary>
        private TelveBex.App.StatusTextState statusState = new TelveBex.App.StatusTextState();

        public Boolean IsUsed
        {
            get { return statusState.IsEnabled; }
            set { statusState.IsEnabled = value; }
        }
        /// <summary>
        /// Numbering starts at 1, so an unset licStatus (0) matches none of these names.
        /// </summary>
        public enum LicenseStatusCode
        {
            Free = 1,
            Reserved = 2,
            Burned = 3,
            Confirmed = 4,
            Deleted = 5
        }

        private LicenseStatusCode licStatus;
        public LicenseStatusCode LicStatus
        {
            get { return licStatus; }
            set 
            {
                licStatus = value;
            }
        }
        private DateTime creationTimeStamp;
        public DateTime CreationTimeStamp
        {
            get { return creationTimeStamp; }
            set { creationTimeStamp = value; }
        }

        public DateTime BurnTimeStamp
        {
            get { return Timestamp; }
            set { Timestamp = value; }
        }

        public String FeaturePrnSetCode
        {
            get { return FileVersion; }
            set { FileVersion = value; }
        }

        /// <summary>
        /// The array reference is stored as given. Changes the caller makes to its elements show up
        /// here too, and it stays null until it is set.
        /// </summary>
        private String[] codesSupported;
        public String[] CodesSupported
        {
            get { return codesSupported; }
            set { codesSupported = value; }
        }

        private DateTime expTimeStamp;
        public DateTime ExpTimeStamp
        {
            get { return expTimeStamp; }
            set { expTimeStamp = value; }
        }

        public String FeatDeviceCode
        {
            get { return Detail; }
            set { Detail = value; }
        }

        public String DeviceSN
        {
            get { return statusState.Text; }
            set { statusState.Text = value as String; }
        }
    }
}
