/*
 * Sums bytes over an inclusive range for checksums and finds the first place a byte pattern occurs
 * in a buffer, returning its start index or -1. Both are stateless static helpers, and the shorter
 * search overload passes on the full lengths of both arrays.
 */
using System;

namespace TelveBex
{
    public static class ManageBuffers
    {
        /// <summary>
        /// Both ends are inclusive and the result is a plain unsigned total, so bytes 0x01, 0x02,
        /// 0xFF at positions 0 to 2 give 258. If lStartPos is past lEndPos the loop never runs and
        /// 0 is returned.
        /// </summary>
        public static UInt64 CalcChecksum(Byte[] pBuffer, UInt64 lStartPos, UInt64 lEndPos)
        {
            UInt64 iChecksumVal;
            Byte bByte;
            UInt64 lPos;

            iChecksumVal = 0;

            for (lPos = lStartPos; lPos <= lEndPos; lPos++)
            {
                bByte = pBuffer[lPos];

                iChecksumVal += Convert.ToUInt64(bByte);
            }
            return iChecksumVal;
        }

        // default size is the size of the subbuffer
        public static Int32 GetBufferPosition(Byte[] pBuffer, Int32 iStartPos, Byte[] pSubBuffer)
        {
            return GetBufferPosition(pBuffer, pBuffer.Length, iStartPos, pSubBuffer, pSubBuffer.Length);
        }
        public static Int32 GetBufferPosition(Byte[] pBuffer, Int32 bufferSize, Int32 iStartPos, Byte[] pSubBuffer, Int32 subBibberSize)
        {
            Int32 i;
            Int32 iSubCurPos;
            Int32 iStartMatch;
            Byte bByteCur;
            Int32 iPosition;

            iPosition = -1;
            iSubCurPos = 0;
            iStartMatch = 0;
            for (i = iStartPos; i < bufferSize; i++)
            {
                bByteCur = pBuffer[i];
                if (pSubBuffer[iSubCurPos] == bByteCur)
                {
                    if (iSubCurPos == 0)
                    {
                        iStartMatch = i;
                    }
                    iSubCurPos++;

                    // sub buffer found now
                    if (iSubCurPos == subBibberSize)
                    {
                        iPosition = iStartMatch;
                        break;
                    }
                }
                else
                {
                    if (iSubCurPos != 0)
                    {
                        // After a partial match fails, the scan steps back so that the loop's
                        // increment resumes one byte after where that match began. For buffer AAB
                        // and pattern AB it retries at index 1 and returns 1.
                        i = i - iSubCurPos;
                        iSubCurPos = 0;
                    }
                }
            }

            return iPosition;
        }
    }
}
