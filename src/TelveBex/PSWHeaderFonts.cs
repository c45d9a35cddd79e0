/*
 * Holds one font header read from a printer resource file and copies that font's bitmap data out
 * of the file bytes. The caller sets the geometry, character range, margins, file type and start
 * address through the properties, then calls ExtractDataBuffer. That method works out the byte
 * size from those values, checks it against the bytes available after the start address, and
 * copies that slice into bDataBuffer. For TYPE2 files the start address is measured from the file
 * start, so it is first made relative to the buffer.
 */
#region

using System;
using System.IO;

#endregion

namespace TelveBex
{
/// <summary>
/// Font entry of a resource file; HeaderType is set to FONTS on construction so the base header
/// type reports it as a font header.
/// </summary>
public class PSWHeaderFonts : PSWHeader
{
    //	-------------------------------------------------------------------------
    //	STATIC
    //	-------------------------------------------------------------------------
    public static string[] HeaderMarker;

    /// <summary>
    /// Runs once before the class is first used, so HeaderMarker is filled before any code reads
    /// it.
    /// </summary>
    static PSWHeaderFonts()
    {
        // The two marker strings accepted for a font header; the array is public and can be
        // changed by any caller.
        HeaderMarker = new string[] { "FNTs", "FNT2" };
    }

    //	-------------------------------------------------------------------------
    //	CLASS vars
    //	-------------------------------------------------------------------------
    /// <summary>Type of PSW file</summary>
    private PSWFile.PSWTYPE m_iPswType;

    /// <summary>Numero font (sul dispositivo) - radice per ottenere i file utilizzati</summary>
    private int m_iNumFont;

    /// <summary>Numero di font nell'header</summary>
    private int m_iTotFonts;

    /// <summary>Font Size X in pixel (+1)</summary>
    private int m_iFontSizeX;

    /// <summary>Font Size Y in pixel (+1)</summary>
    private int m_iFontSizeY;

    /// <summary>Font Ascii Start</summary>
    private int m_iFontAsciiStart;

    /// <summary>Font Ascii End (compreso)</summary>
    private int m_iFontAsciiEnd;

    /// <summary>Address start of the Font inside m_bBuffer</summary>
    private UInt64 m_uiAddrStart;

    /// <summary>Orientamento del font (0..3)</summary>
    private int m_iFontOrient;

    /// <summary>Margine Sinistro</summary>
    private int m_iMarginLeft;

    /// <summary>Margine Destro</summary>
    private int m_iMarginRight;

    /// <summary>Margine Superiore</summary>
    private int m_iMarginUp;

    /// <summary>Margine Inferiore</summary>
    private int m_iMarginDown;

    /// <summary>Ordinamento per i vari font</summary>
    private int m_iSort;

    /// <summary>Nome del font</summary>
    private string m_strFontName;

    /// <summary>Numero di moduli per i quali il font si applica</summary>
    private int m_iNumModuleParent;

    /// <summary>Relative file for the header supplement if any</summary>
    private string m_strRelHeaderSupp;

    /// <summary>Header type: normally is a readable string tha we put in the file</summary>
    private string m_strHeaderType;

    /// <summary>Buffer con i dati</summary>
    private byte[] m_bDataBuffer;

    //	-------------------------------------------------------------------------
    //	PROPERTIES
    //	-------------------------------------------------------------------------
    public PSWFile.PSWTYPE iPswType
    {
        get { return m_iPswType; }
        set { m_iPswType = value; }
    }

    public int iNumFont
    {
        get { return m_iNumFont; }
        set { m_iNumFont = value; }
    }

    public int iTotFonts
    {
        get { return m_iTotFonts; }
        set { m_iTotFonts = value; }
    }

    public int iFontSizeX
    {
        get { return m_iFontSizeX; }
        set { m_iFontSizeX = value; }
    }

    public int iFontSizeY
    {
        get { return m_iFontSizeY; }
        set { m_iFontSizeY = value; }
    }

    public int iFontAsciiStart
    {
        get { return m_iFontAsciiStart; }
        set { m_iFontAsciiStart = value; }
    }

    public int iFontAsciiEnd
    {
        get { return m_iFontAsciiEnd; }
        set { m_iFontAsciiEnd = value; }
    }

    /// <summary>
    /// For TYPE2 files this is an address from the file start; for other types it is already an
    /// offset into the buffer passed to ExtractDataBuffer.
    /// </summary>
    public UInt64 uiAddrStart
    {
        get { return m_uiAddrStart; }
        set { m_uiAddrStart = value; }
    }

    public int iFontOrient
    {
        get { return m_iFontOrient; }
        set { m_iFontOrient = value; }
    }

    public int iMarginLeft
    {
        get { return m_iMarginLeft; }
        set { m_iMarginLeft = value; }
    }

    public int iMarginRight
    {
        get { return m_iMarginRight; }
        set { m_iMarginRight = value; }
    }

    public int iMarginUp
    {
        get { return m_iMarginUp; }
        set { m_iMarginUp = value; }
    }

    public int iMarginDown
    {
        get { return m_iMarginDown; }
        set { m_iMarginDown = value; }
    }

    public int iSort
    {
        get { return m_iSort; }
        set { m_iSort = value; }
    }

    public string strFontName
    {
        get { return m_strFontName; }
        set { m_strFontName = value; }
    }

    public int iNumModuleParent
    {
        get { return m_iNumModuleParent; }
        set { m_iNumModuleParent = value; }
    }

    public string strRelHeaderSupp
    {
        get { return m_strRelHeaderSupp; }
        set { m_strRelHeaderSupp = value; }
    }

    public string strHeaderType
    {
        get { return m_strHeaderType; }
        set { m_strHeaderType = value; }
    }

    public byte[] bDataBuffer
    {
        get { return m_bDataBuffer; }
        set { m_bDataBuffer = value; }
    }

    //	-------------------------------------------------------------------------
    //	FUNCTIONS
    //  ---------------------------------------------------------- CONSTRUCTOR
    /// <summary>Class constructor</summary>
    public PSWHeaderFonts()
    {
        // HeaderType comes from PSWHeader; setting it here tags every instance as a font header
        // without the caller doing it.
        HeaderType = HTYPE.FONTS;
    }

    //	--------------------------------------------------------------- METHODS

    /// <summary>Fills the data buffer of the font with the data taken from <paramref name="bBuffer" />, that holds the file data starting at
    /// <paramref name="iStartDataFromFile" />
    /// </summary>
    public override int ExtractDataBuffer(byte[] bBuffer, int iStartDataFromFile)
    {
        //  Bytes per row of a character
        long lRowBytes = ((long)iFontSizeX + iMarginRight) / 8;
        // Each row is rounded up to whole bytes, and the right margin counts as part of the row.
        // Example: size X 12, right margin 0 gives 12 / 8 = 1 with remainder 4, so 2 bytes per
        // row. The long casts keep the sum from overflowing int.
        if (((long)iFontSizeX + iMarginRight) % 8 != 0)
        {
            lRowBytes++;
        }

        // The character range includes both ends: start 32 and end 126 give 95 characters. An end
        // below start - 1 gives a negative count, which the next check rejects.
        long lNumChars = (long)iFontAsciiEnd + 1 - iFontAsciiStart;
        // Negative dimensions would give a negative or misleading size, so they are refused before
        // any address work.
        if (lRowBytes < 0 || iFontSizeY < 0 || lNumChars < 0)
        {
            throw new InvalidDataException("Invalid font dimensions in header.");
        }

        UInt64 uiStart;
        if (iPswType == PSWFile.PSWTYPE.TYPE2)
        {
            // Rejects an address below the data start, because the unsigned subtraction below
            // would wrap to a huge value.
            if (iStartDataFromFile < 0 || uiAddrStart < (UInt64)iStartDataFromFile)
            {
                throw new InvalidDataException("Invalid font start address in header.");
            }
            uiStart = uiAddrStart - (UInt64)iStartDataFromFile;
        }
        else
        {
            // Non-TYPE2 addresses are used as they are.
            uiStart = uiAddrStart;
        }

        // A start equal to the buffer length is allowed; then lAvailable is 0 and only a zero-size
        // font passes.
        if (uiStart > (UInt64)bBuffer.Length)
        {
            throw new InvalidDataException("Font start address exceeds file data.");
        }
        // The cast cannot lose data because uiStart is at most bBuffer.Length here.
        long lAvailable = bBuffer.Length - (long)uiStart;

        //  Total bytes of all the characters
        long lSize = lRowBytes * iFontSizeY;
        // Checking one character's size first keeps it at most the buffer length, so multiplying
        // by the character count cannot overflow long. Example: 2 bytes per row × 16 rows = 32
        // bytes per character.
        if (lSize > lAvailable)
        {
            throw new InvalidDataException("Font data exceeds file data.");
        }
        // Continuing the example, 32 bytes × 95 characters = 3040 bytes, which must still fit
        // after the start address.
        lSize = lSize * lNumChars;
        if (lSize > lAvailable)
        {
            throw new InvalidDataException("Font data exceeds file data.");
        }
        // Safe narrowing, since lSize is no larger than bBuffer.Length.
        int iSize = (int)lSize;

        // Replaces any earlier buffer, so calling the method again re-extracts from scratch.
        bDataBuffer = new byte[iSize];
        Array.Copy(bBuffer, (long)uiStart, bDataBuffer, 0L, iSize);
        // Always returns 0; every failure is thrown as InvalidDataException instead.
        return 0;
    }
}
}
