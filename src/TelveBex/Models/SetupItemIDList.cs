/*
 * Collects setup item IDs as unsigned 64-bit values and writes them into or reads them back from a
 * SerializationInfo under the key "ListId". The owner's serialization code calls Serialize_Save
 * and Serialize_Load. Neither method uses the file version argument.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace TelveBex.Models
{
    public class SetupItemIDList
    {
        private List<ulong> listId;
        public List<ulong> ListId { get { return listId; } set { listId = value; } }

        public SetupItemIDList()
        {
            this.ListId = new List<ulong>();
        }

        /// <summary>
        /// IDs are appended in call order, and duplicates are kept.
        /// </summary>
        public void AddID(ulong lValue)
        {
            this.ListId.Add(lValue);
        }

        #region Serialize section
        /// <summary>
        /// Although info is passed by ref, this method only adds a value to it.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info,
                                   ref StreamingContext ctxt,
                                   string strFileVersion)
        {
            // 保存 ID list
            info.AddValue("ListId", this.ListId);
        }

        public static SetupItemIDList Serialize_Load(SerializationInfo info,
                                                     StreamingContext ctxt,
                                                     string strFileVersion)
        {
            // The constructor's empty list is replaced by the deserialized one below. GetValue
            // throws SerializationException if "ListId" is absent.
            SetupItemIDList sidList = new SetupItemIDList();
            // 讀取 ID list
            sidList.ListId = (List<ulong>)info.GetValue("ListId", typeof(List<ulong>));
            return sidList;
        }
        #endregion
    }
}
