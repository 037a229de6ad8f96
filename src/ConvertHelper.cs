/*
 * Converts byte arrays to hex or binary text, packs Int32 values to and from big-endian byte runs,
 * and joins string lists into newline-separated text. Hex output goes through the shared
 * HexFigureChars table and the static, settable HexCharPrefix, so a change to the prefix affects
 * every later call.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Runtime.InteropServices;

using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
  public abstract class ConvertHelper
  {
    #region Parameters/Properties
    static private string m_sHexCharPrefix = @"0x";
    static public string HexCharPrefix
    { 
      get { return m_sHexCharPrefix; } 
      set { m_sHexCharPrefix = value; }
    }

    /// <summary>
    /// Lookup from each byte value 0..255 to its two-digit uppercase hex text, e.g. 10 maps to "0A"
    /// and 255 to "FF". It is built on first read, and set only once it is full, so another
    /// thread never sees it half filled.
    /// </summary>
    static private Hashtable m_htHexFigureChars = null;
    static public Hashtable HexFigureChars
    { 
      get 
      { 
        if(m_htHexFigureChars == null)
        {
          Hashtable htHexFigureChars = new Hashtable();
          for(int i=0, n=byte.MaxValue; i<=n; i++ )
          {
            htHexFigureChars.Add(i,i.ToString("X2"));
          }
          m_htHexFigureChars = htHexFigureChars;
        }
        return m_htHexFigureChars; 
      } 
    }
    #endregion

    #region Methods
    static public string BytesToHexString(byte[] abyte, bool bUseHexPrefix)
    {
      // An empty array gives an end index of -1, so the loop writes nothing and the result is just
      // the prefix or an empty string.
      return BytesToHexString(abyte, bUseHexPrefix, 0, abyte.Length-1);
    }

    static public string BytesToHexString(byte[] abyte, bool bUseHexPrefix
      , int nBeginIndex, int nEndIndex)
    {
      // Bounds outside the array are clamped to it, so {0x0A, 0xFF} with the prefix and indices 0
      // to 99 gives "0x0AFF".
      if(nBeginIndex < 0)
        nBeginIndex = 0;

      if(nEndIndex > abyte.Length -1)
        nEndIndex = abyte.Length-1;

      // Instantiate buffer
      int nBufferSize = 
        2 * Marshal.SizeOf(typeof(byte)) * (nEndIndex - nBeginIndex +1);
      // Reserve space for string prefix
      if(bUseHexPrefix)
        nBufferSize += HexCharPrefix.Length;
      StringBuilder sbldHex = new StringBuilder(nBufferSize);

      Hashtable htHexFigureChars = HexFigureChars;
 
      if(bUseHexPrefix)
        sbldHex.Append(HexCharPrefix);

      for(int i = nBeginIndex; i<=nEndIndex; i++)
      {
        // The byte is cast to int because the table keys are boxed Int32 values, and a boxed byte
        // would not match them in a Hashtable lookup.
        sbldHex.Append(htHexFigureChars[(int)abyte[i]]);
      }

      return sbldHex.ToString();
    }

    static public string ByteToBinString(byte value)
    {
      char[] chrBin = new char[8];
      int n = 1;
      // The mask starts at bit 0 for the last character and moves left, so the text reads most
      // significant bit first: 5 gives "00000101".
      for(int i = chrBin.Length-1; i >= 0; i--)
      {
				chrBin[i] = ((value & n) == 0) ? '0' : '1';
        n <<= 1;
      }
      return new string(chrBin);
    }
    	
    /// <summary>
    /// Byte i is found by shifting left to drop the higher bytes, then right to bring it to the
    /// bottom; the byte cast discards any sign bits, so if Int32Size is 4, 0x01020304 is written as
    /// 01 02 03 04 from nPos.
    /// </summary>
    static public void Int32ToByteArray(int nVal, ref byte[] abyte, int nPos)
    {
			// BigEndian format
			for(int i = 0; i < TypeHelper.TypeSizeof.Int32Size; i++)
        abyte[nPos + i] = (byte) ((nVal<<(i*8)) >> ((TypeHelper.TypeSizeof.Int32Size-1) *8));
    }

    /// <summary>
    /// The byte at nPos gets the largest shift, and bytes widen to int without sign extension, so
    /// 01 02 03 04 reads back as 0x01020304.
    /// </summary>
    static public int ByteArrayToInt32(ref byte[] abyte, int nPos)
    {
      int nRet = 0;

			// BigEndian format
      for(int i = TypeHelper.TypeSizeof.Int32Size-1; i >= 0; i--)
        nRet |= abyte[nPos + (TypeHelper.TypeSizeof.Int32Size-i-1)]<<i*8;

      return nRet;
    }

    static public string StringCollectionToString(StringCollection strings)
    {
      string sResult = string.Empty;
      foreach (string sValue in strings)
      {
        // A separator is added only once the result is non-empty, so leading empty strings add no
        // lines: {"", "a"} gives "a".
        if(sResult != string.Empty)
          sResult += Environment.NewLine;
        sResult += sValue;
      }

      return sResult;
    }

    static public string StringArrayToString(string[] strings)
    {
      string sResult = string.Empty;
      foreach (string sValue in strings)
      {
        if(sResult != string.Empty)
          sResult += Environment.NewLine;
        sResult += sValue;
      }
      return sResult;
    }
    #endregion
  }
}
