using System;
using System.Collections;
using System.Collections.Generic;

using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
  /// <summary>
  /// Advances the SortedList with the search methods build on the serial search.
  /// Search method with parameters indexStart and nLength search only inside of
  /// the sublist with the given start coordinates, which are indexStart, length
  /// and interval. It means the nLength, which is interested for us. The interval
  /// is determined by the underline SortedList and the indexStart parameter must
  /// be in between a SortedList.Count-1 value
  /// </summary>
  [Serializable]
  public class SortedListAdv : SortedList, ISortedListAdv
  {
    /// <summary>
    /// Finds the key of an occurrence of oValue, where nOrderNumber 0 means the first one. Returns
    /// null when the order number is negative or the value is absent.
    /// </summary>
    public virtual object KeyOfValue(object oValue, int nOrderNumber)
    {
      object oResult = null;
      if (nOrderNumber >= 0)
      {
        int nIndex = IndexOfValue(oValue);
        int nSkipped = 0;
        if (nIndex >= 0)
        {
          // Steps on to each later match until nOrderNumber of them are passed.
          while (nIndex < Count && nSkipped < nOrderNumber)
          {
            nIndex++;
            if (nIndex < Count && oValue.Equals(GetByIndex(nIndex)))
              nSkipped++;
          }
        }

        if (nIndex >= 0 && nIndex < Count)
          oResult = GetKey(nIndex);
      }

      return oResult;
    }

    /// <summary>
    /// Calls the SerialSearch function for searching of the
    /// oKey item in the isortedlistadv collection
    /// </summary>
    /// <param name="isortedlistadv">Collection for searching</param>
    /// <param name="nIndexStart">Index to start the search from.</param>
    /// <param name="nLength">The number of elements to search.</param>
    /// <param name="oKey">The object to locate; can be Nothing</param>
    public static int Search(ISortedListAdv isortedlistadv
      , int nIndexStart, int nLength, object oKey)
    {
      return SerialSearch(isortedlistadv, nIndexStart, nLength, oKey);
    }

    public int Search(int nIndexStart, int nLength, object oKey)
    {
      return Search(this, nIndexStart, nLength, oKey);
    }

    /// <summary>
    /// Searches the oTargetKey item in the isortedlistadv collection untill first
    /// its occurrence or while its value is greater. It searches the part of the
    /// Sorted List starting with the given index nIndexStart upto the length nLength
    /// </summary>
    /// <param name="isortedlistadv">Collection for searching</param>
    /// <param name="nIndexStart">Index to start the search from</param>
    /// <param name="nLength">The number of elements to search</param>
    /// <param name="oKey">The object to locate; can be Nothing</param>
    /// <returns>If it finds the Key value it gives a nonnegative value, which is the index for 
    /// finded Key Index of the Key argument in the collection, if it is found;
    /// otherwise, a negative number that is the bitwise complement of the index of
    /// the next element that is larger than object or, if there is no larger element,
    /// the bitwise complement of the end index of the searched part</returns>
    private static int SerialSearch(ISortedListAdv isortedlistadv
      , int nIndexStart, int nLength, object oKey)
    {
      // A negative start is treated as 0, and a negative length means search to the end of the
      // list.
      if (nIndexStart < 0)
        nIndexStart = 0;

      if (nLength < 0)
        nLength = isortedlistadv.Count - nIndexStart;

      int i;
      if (isortedlistadv.Contains(oKey))
      {
        // Found keys outside the window are returned as -(index+1), i.e. the bitwise complement of
        // their index.
        if ((i = isortedlistadv.IndexOfKey(oKey)) < nIndexStart || 
          i >= (nIndexStart + nLength))
        {
          i++;
          return -i;
        }
        else
          return i;
      }
      else
      {
        // A linear scan up to the end of the window or of the list, whichever comes first; keys
        // must implement IComparable.
        for (i = nIndexStart; i < ((nIndexStart + nLength < isortedlistadv.Count) 
          ? (nIndexStart + nLength) : isortedlistadv.Count); i++ )
        {
          int nCompRes = ((IComparable)isortedlistadv.GetKey(i)).CompareTo(oKey);
          if (nCompRes > 0)
          {
            // Returns ~i for the first key greater than oKey, e.g. a hit at index 2 gives -3.
            i++;
            return -i;
          }
        }

        // When no key is greater, the result is the complement of the index where the scan
        // stopped.
        i++;
        return -i;
      }
    }
  }
}
