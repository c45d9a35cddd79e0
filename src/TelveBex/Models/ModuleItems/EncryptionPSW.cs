using System;
using System.Security.Cryptography;

namespace TelveBex.Models.ModuleItems
{
    public class EncryptionPSW
    {
		public EncryptionPSW()
		{
		}

        public static byte GetScramblebyte()
		{
		    var buffer = new byte[1];
		    using (var rng = new RNGCryptoServiceProvider())
		    {
		        do
		        {
		            rng.GetBytes(buffer);
		        }
		        while (buffer[0] >= 254);
		    }
		    return (byte)(buffer[0] + 1);
		}

        // it does not really encrypt the data, rather it transformes the Byte based
        // upon the Byte scramble // so, if two encryption in process at the same time you
        // have to encrypt the same block of dataB with the same scramble otherwise it won't work

        // Encrypt the Global Scramble Seed Byte with the DataBuffer Seed byte
        // Input: Fixed Global Scramble seed Byte (ScrGSIByte), 
        //        Variable Channel Seed Byte (ScrByte, stored in Data Buffer and given by the Rocky firmware)
        // Returns: Variable Global Scramble Seed Byte (ScrGSIByte)
        public static Byte EncryptionGSIByte(Byte ScrGSIByte, Byte ScrByte)
		{
		    if (ScrByte == 0)
		    {
		        return ScrGSIByte;
		    }

		    // ScrGSIByte has scrambled already with ScrByte, so Descrambling it by ScrByte would give original ScrGSIByte
		    return (byte) ~(ScrGSIByte ^ ScrByte);
		}

	    // to make sure you decrypt properly give the resultant Global Scramble seed Byte gath
	    // and the same ScrByte 
        public static Byte DecryptionGSIByte(Byte ScrGSIByte, Byte ScrByte)
		{
		    if (ScrByte == 0)
		    {
		        return ScrGSIByte;
		    }

		    // By scramble ScrGSIByte by ScrByte
		    // so if ScrGSIByte has been scrambled already it would descramble it further and give back the original !!
		    var zb = (byte) ~(ScrGSIByte ^ ScrByte);
		    return zb;
		}

	    private static byte rotr(byte b, int nm)
		{
			  for (var i = 0; i < nm; ++i)
			  {
			    if ((b & 128) != 0)
			    {
			        b <<= 1;
			        b |= 1;
			    }
			    else
			    {
			        b <<= 1;
			    }
			  }

			  return b;
		}
		
		private static byte rotl(byte b, int nm)
		{
			  for(var i = 0; i < nm; ++i)
			  {
			    if ((b & 1) != 0)
			    {
			        b >>= 1;
			        b |= 128;
			    }
			    else
			    {
			        b >>= 1;
			    }
			  }

			  return b;
		}
		
		// when XOR ing, you need to XOR it by the same value to get back to the origininal
		private static  bool EncryptBuffer_s(int b, ref byte[] c, int i, int nm)
		{
			  for (var j = 0; j < nm; ++j)
			  {
				 c[j+i] = (byte)~((c[j+i] ^ b));		// d = c XOR b
			    c[j+i] = rotr(c[j+i], (j & 28)>>2);
			  }
			  return true;
		}
		
		private static  bool EncryptBuffer(int b, ref byte[] c, int i, int nm)
		{

		  	c[0+i] = (byte)(c[0+i] ^ b);
		  	for (var j=1; j<nm; j++)
			{
		    	c[j+i] = (byte)(c[j+i] ^ b);		// d = c XOR b
		    	c[j+i] = rotl(c[j+i], (j&224)>>5);
			}

		  	return true;
		}

	    // Returns true if success
		public static bool EncryptionBuffer(int bScrambleByte, ref byte[] DataBuffer, int startbyte, int numByte)
		{
		  if(bScrambleByte == 0)
		  {
		    return true;
		  }

		  if ( (bScrambleByte & 0x01) != 0 ) 
		  {
		    if ( !EncryptBuffer_s(bScrambleByte, ref DataBuffer, startbyte, numByte) )
		    {
		        return false;
		    }
		  }
		  else
		  {
		    if ( !EncryptBuffer(bScrambleByte, ref DataBuffer, startbyte, numByte) )
		    {
		        return false;
		    }
		  }
		  
		  return true;
		}

	    // Returns true if success
        private static bool DecryptionBuffer_s(int b, ref byte[] c, int i, int nm)
		{
		   for (var j = 0; j < nm; ++j )
		   {
		     c[j + i] = rotl(c[j + i], (j & 28) >> 2);
		     c[j + i] = (byte)~(c[j + i] ^ b); 
		   }

		   return true;
		}

	    // Returns true if success
        private static  bool DecryptBuffer(int b, ref byte[] c, int i, int nm)
		{
		   c[0 + i] = (byte) (c[0 + i] ^ b);
		   for(var j=1; j<nm; ++j)
		   {
		     c[j+i] = rotr(c[j+i], (j & 224) >> 5);
		     c[j+i] = (byte)(c[j+i] ^ b);
		   }

		   return true;
		}

	    // Returns true if success
        public static bool DecryptionBuffer(int bScrambleByte, ref byte[] DataBuffer, int startbyte, int numByte)
		{
		  if(bScrambleByte == 0)
		  {
		    return true;
		  } 

		  if ((1 & bScrambleByte) != 0)
		  {
		      if (!DecryptionBuffer_s(bScrambleByte, ref DataBuffer, startbyte, numByte))
		      {
		          return false;
		      }
		  }
		  else
		  {
		      if (!DecryptBuffer(bScrambleByte, ref DataBuffer, startbyte, numByte))
		      {
		          return false;
		      }
		  }
		  
		  return true;

		}

    }
}
