/*
 * Keeps a printer's header text as an ordered list of strings, where each string's index is its
 * line number. The constructor starts with an empty list and AddTextLine appends to it.
 * Serialize_Save writes the list under the key "TextLines", and Serialize_Load reads the same key
 * back into a new instance.
 */
#region

using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace TelveBex.Models
{
/// <summary>Header della stampante</summary>
public class SetupItemHeader
{
    //  -------------------------------------------------------------
    //  Variables
    //  -------------------------------------------------------------
    /// <summary>Header Text</summary>
    private List<string> m_tbListTxtHeader;

    //  -------------------------------------------------------------
    //  Initialization
    //  -------------------------------------------------------------
    /// <summary>Constructor di classe</summary>
    public SetupItemHeader()
    {
        //  Default values
        ListHeaderTextLines = new List<string>();
    }

    /// <summary>Add a line of header text</summary>
    public void AddTextLine(string line)
    {
        // Appending makes the new line's index its line number, so the order of calls sets the
        // line order.
        ListHeaderTextLines.Add(line);
    }

    //  -------------------------------------------------------------
    //  Save and Load
    //  -------------------------------------------------------------
    public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion) { info.AddValue("TextLines", ListHeaderTextLines); }

    /// <summary>
    /// The key read here must match the one Save writes. SerializationInfo.GetValue throws if the
    /// key is missing.
    /// </summary>
    public static SetupItemHeader Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
    {
        //  Deserialize item
        SetupItemHeader lHead = new SetupItemHeader();
        // Replaces the empty list created by the constructor with the stored one.
        lHead.ListHeaderTextLines = (List<string>)info.GetValue("TextLines", typeof(List<string>));
        return lHead;
    }
    //  -------------------------------------------------------------
    //  Properties
    //  -------------------------------------------------------------

    /// <summary>Header Text using position for line number in PSW language</summary>
    public List<string> ListHeaderTextLines
    {
        // Returns the live list, not a copy, so changes made by callers are what gets saved.
        get { return m_tbListTxtHeader; }
        set { m_tbListTxtHeader = value; }
    }
}
}
