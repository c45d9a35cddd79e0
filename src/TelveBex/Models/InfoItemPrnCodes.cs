/*
 * Holds one code string and its list of text lines, and copies both into and out of a
 * SerializationInfo for an owning serializable type. That type calls Serialize_Save while saving
 * and Serialize_Load while loading.
 */
#pragma warning disable
namespace TelveBex.Models;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Internal use only for serialization cencal info
/// </summary>
[Serializable]
public class InfoItemPrnCodes
{
    private string _scode;
    private List<string> _codes;

    public string SCode
    {
        get { return _scode; }
        set { _scode = value; }
    }

    public List<string> Codes
    {
        get { return _codes; }
        set { _codes = value; }
    }

    public InfoItemPrnCodes()
    {
        SCode = "";
        // The list starts empty rather than null, so AddTextLine works on a new instance.
        Codes = new List<string>();
    }

    public void AddTextLine(string line)
    {
        Codes.Add(line);
    }

    public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
    {
        info.AddValue("SCode", this.SCode, typeof(string));
        info.AddValue("Codes", this.Codes, typeof(List<string>));
    }

    public static InfoItemPrnCodes Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
    {
        InfoItemPrnCodes retVal = new InfoItemPrnCodes();

        // These keys must match the ones written in Serialize_Save, because a missing key makes
        // GetValue throw.
        retVal.SCode = (string)info.GetValue("SCode", typeof(string));
        retVal.Codes = (List<string>)info.GetValue("Codes", typeof(List<string>));

        return retVal;
    }
}
