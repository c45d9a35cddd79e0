/*
 * Holds the answer to an upgrade check together with a release string. Both start at neutral
 * values, and the answer is set from a raw integer code through SetConfAnswer.
 */
using System;

namespace TelveBex.Models.UpgradeItems
{
    public class UpgradeConfirmation
    {

        #region Structure And Enumeration
        public enum UPGRADECONFIRMATIONANSWER
        {
            NONE = 0,
            UPDATE_POSSIBILE = 1,
            UPDATE_NOT_POSSIBILE = 2,
            NO_POSSIBILE_TO_DET = 3,
            UNKNOW = 0xffffff
        }
        #endregion

        #region Private Variable
        private UPGRADECONFIRMATIONANSWER upgradeConfirmationAnswer;
        private string release;
        #endregion

        #region Properties
        public UPGRADECONFIRMATIONANSWER UpgradeConfAns
        {
            get { return this.upgradeConfirmationAnswer; }
            set { this.upgradeConfirmationAnswer = value; }
        }
        public string Release
        {
            get { return this.release; }
            set { this.release = value; }
        }
        #endregion


        #region Costructor
        public UpgradeConfirmation()
        {
            // Starts at NONE with an empty release, so neither property is null or unset before an
            // answer is stored.
            this.UpgradeConfAns = UPGRADECONFIRMATIONANSWER.NONE;
            this.Release = "";
        }
        #endregion

        #region public method
        public void SetConfAnswer(int iansvalue)
        {
            try
            {
                // The cast accepts any integer, so a code with no named member, such as 7, is
                // stored as that raw value rather than mapped to one of the named answers.
                this.UpgradeConfAns = (UPGRADECONFIRMATIONANSWER)iansvalue;
            }
            catch (Exception)
            {
                this.UpgradeConfAns = UPGRADECONFIRMATIONANSWER.UNKNOW;
            }
        }

        #endregion
   }
}
