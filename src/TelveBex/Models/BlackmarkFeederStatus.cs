/*
 * Keeps one sensor type per feeder in an array, read by position, and writes it to and rebuilds it
 * from a SerializationInfo. Serialize_Save writes a count under "Feeders" and then one entry per
 * feeder keyed "Feeders[i]". Serialize_Load reads the count first, sizes a new array from it and
 * then reads each keyed entry, so both methods must use the same key scheme. A new instance starts
 * with an empty array, and callers set the number of feeders by assigning a whole array to
 * FeederStatus.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TelveBex.Models
{
    /// <summary>
    /// Defines a blackmark feeders status
    /// </summary>
    public class BlackmarkFeederStatus
    {
        #region Enumerations
        /// <summary>
        /// Blackmark sensor type
        /// </summary>
        public enum BlackmarkSensorType
        {
            /// <summary>
            /// NA means no known state: it is what ResetFeedersStatus writes and what
            /// GetFeederStatus returns for positions past the end.
            /// </summary>
            NA = -1, //N/A
            [Description("BOTTOM")]
            BOTTOM = 0, //Bottom
            [Description("TRASPARENT")]
            TRASPARENT = 1, //Transparent
            [Description("DISABLED")]
            DISABLED = 2 //None
        }
        #endregion

        #region Private variables
        /// <summary>
        /// The constructor always replaces this with an empty array, so FeederStatus is non-null
        /// unless a caller assigns null.
        /// </summary>
        private BlackmarkSensorType[] _feederStatus = null;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the feeders status
        /// </summary>
        public BlackmarkSensorType[] FeederStatus
        {
            get
            {
                return _feederStatus;
            }
            set
            {
                _feederStatus = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new instance of the BlackmarkFeederStatus class
        /// </summary>
        public BlackmarkFeederStatus()
        {
            //Initialize the variables
            this.FeederStatus = new BlackmarkSensorType[0];
            //Reset the feeders
            this.ResetFeedersStatus();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets the single feeder status
        /// </summary>
        /// <param name="ipos">Feeder position</param>
        /// <returns>The feeder status</returns>
        public BlackmarkSensorType GetFeederStatus (int ipos)
        {
            // Only the upper bound is checked: position 5 on a 3-feeder array yields NA, while a
            // negative position indexes the array and throws.
            if (ipos < this.FeederStatus.Length)
                return this.FeederStatus[ipos];
            else
                return BlackmarkSensorType.NA;
        }
        /// <summary>
        /// Resets the feeders status
        /// </summary>
        public void ResetFeedersStatus ()
        {
            // Overwrites each existing slot with NA without changing the length; called from the
            // constructor on an empty array, it touches nothing.
            for (int i = 0; i < this.FeederStatus.Length; i++)
                this.FeederStatus[i] = BlackmarkSensorType.NA;
        }
        #endregion

        #region Serialization methods
        /// <summary>
        /// Save the data
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="ctxt">Streaming context</param>
        /// <param name="strFileVersion">Version of the file</param>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
        {
            // The count goes first so the loader can size its array before reading the indexed
            // entries.
            info.AddValue("Feeders", this.FeederStatus.Length);
            // Keys run "Feeders[0]", "Feeders[1]" and so on, each holding that feeder's enum
            // value.
            for (int i = 0; i < this.FeederStatus.Length; i++)
                info.AddValue("Feeders[" + i.ToString() + "]", this.FeederStatus[i]);
        }
        /// <summary>
        /// Upload the data
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="ctxt">Streaming context</param>
        /// <param name="strFileVersion">Version of the file</param>
        /// <returns>The new instance of the BlackmarkFeederStatus class</returns>
        static public BlackmarkFeederStatus Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
        {
            int iIndex;
            // This instance is returned even when reading fails, so a bad or missing entry yields
            // whatever state was reached before the exception.
            BlackmarkFeederStatus blackmarkFeederStatus = new BlackmarkFeederStatus();
            try
            {
                // If the count entry is missing, GetValue throws and the returned instance keeps
                // its empty array.
                int iCont = (int)info.GetValue("Feeders", typeof(int));
                // A new array is filled with value 0 (BOTTOM), not NA. With a count of 3 and
                // "Feeders[1]" missing, slot 0 is loaded and slots 1 and 2 stay BOTTOM.
                blackmarkFeederStatus.FeederStatus = new BlackmarkSensorType[iCont];
                for (iIndex = 0; iIndex < iCont; iIndex++)
                    blackmarkFeederStatus.FeederStatus[iIndex] = (BlackmarkFeederStatus.BlackmarkSensorType)info.GetValue("Feeders[" + iIndex.ToString() + "]", typeof(BlackmarkFeederStatus.BlackmarkSensorType));
            }
            catch (Exception)
            {
            }
            return blackmarkFeederStatus;

        }
        #endregion
    }
}
