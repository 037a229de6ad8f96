using System;
using System.Collections.Specialized;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// This class holds index values in HybridDictionary tree structure
	/// Fixed count of keys can be used for add
	/// Variable count of keys can be in fact used for Get and Remove
	/// Use this structure for addind items with same key parts
	/// </summary>
	public class HashIndex
	{
		/// <summary>
		/// Root of the tree: each key part selects a nested HybridDictionary, and the last part
		/// maps to the stored value.
		/// </summary>
		protected HybridDictionary m_hdIndex = new HybridDictionary();

		/// <summary>
		/// Count of key parts, must be same for each Add
		/// </summary>
		protected int m_nLevelsCount = -1;

		public void Add(object[] arKey, object oValue)
		{
			if(arKey == null)
				throw new ArgumentNullException("arKey");

			// An empty array reaches the Length check in the overload and throws there.
			Add(arKey, 0, arKey.Length-1, oValue);
		}	
		
		private const string c_sWrongParmsCount = "Wrong arKey count. Must consist of {0} parts.";

		public void Add(object[] arKey, int nStartIdx, int nLastIndex, object oValue)
		{
			if(arKey == null)
				throw new ArgumentNullException("arKey");

			if(arKey.Length == 0)
				throw new ArgumentException(String.Format(c_sWrongParmsCount, m_nLevelsCount), "arKey");
			
			// The first Add fixes the depth: after {"a","b","c"}, every Add, Get and Remove must
			// cover exactly 3 parts.
			if(m_nLevelsCount == -1)
				m_nLevelsCount = (nLastIndex - nStartIdx) + 1;
			else
			{
				// Depth is the span nStartIdx..nLastIndex, not arKey.Length, so a longer array can
				// be used with a sub-range.
				if(m_nLevelsCount != (nLastIndex - nStartIdx) + 1)
					throw new ArgumentException(String.Format(c_sWrongParmsCount, m_nLevelsCount), "arKey");
			}
			SetValue(m_hdIndex, arKey, nStartIdx, nLastIndex, oValue);
		}

		public object Get(object[] arKey)
		{
			if(arKey == null)
				throw new ArgumentNullException("arKey");

			return Get(arKey, 0, arKey.Length - 1);
		}

		public object Get(object[] arKey, int nStartIdx, int nLastIndex)
		{
			if(arKey == null)
				throw new ArgumentNullException("arKey");

			if(arKey.Length == 0)
				throw new ArgumentException(String.Format(c_sWrongParmsCount, m_nLevelsCount), "arKey");
			
			// Nothing added yet, so there is no depth to check against.
			if(m_nLevelsCount == -1)
				return null;

			if(m_nLevelsCount != (nLastIndex - nStartIdx) + 1)
				throw new ArgumentException(String.Format(c_sWrongParmsCount, m_nLevelsCount), "arKey");

			return GetValue(m_hdIndex, arKey, nStartIdx, nLastIndex);
		}


		public void Remove(object[] arKey)
		{
			if(arKey == null)
				throw new ArgumentNullException("arKey");

			Remove(arKey, 0, arKey.Length - 1);
		}

		public void Remove(object[] arKey, int nStartIdx, int nLastIndex)
		{
			if(arKey == null)
				throw new ArgumentNullException("arKey");

			if(arKey.Length == 0)
				throw new ArgumentException(String.Format(c_sWrongParmsCount, m_nLevelsCount), "arKey");
			
			// Removing from an index that never had an Add is a no-op rather than an error.
			if(m_nLevelsCount == -1)
				return ;

			if(m_nLevelsCount != (nLastIndex - nStartIdx) + 1)
				throw new ArgumentException(String.Format(c_sWrongParmsCount, m_nLevelsCount), "arKey");

			RemoveValue(m_hdIndex, arKey, nStartIdx, nLastIndex);
		}

		



		virtual protected void SetValue(HybridDictionary hd, object[] arKey, int nStartIdx, int nLastIndex, object oValue)
		{			
			object oKey = arKey[nStartIdx];
			if(nStartIdx == nLastIndex) // leef node?
			{
				// An existing value under the same key is overwritten.
				hd[oKey] = oValue;
				return ;
			}
			else // not leef, subtree node
			{
				if(!hd.Contains(oKey)) // need new subtree?
					hd.Add(oKey, new HybridDictionary()); // contain new subtree

					HybridDictionary hdReturn = (HybridDictionary)hd[oKey];
					SetValue(hdReturn, arKey, ++nStartIdx, nLastIndex, oValue);
			}
		}

		virtual protected object GetValue(HybridDictionary hd, object[] arKey, int nStartIdx, int nLastIndex)
		{			
			object oKey = arKey[nStartIdx];
			if(nStartIdx == nLastIndex) // leef node?
			{
				// A missing last part returns null, the same as a stored null value.
				return hd[oKey];
			}
			else // not leef, subtree node
			{
				if(!hd.Contains(oKey)) // any subtree?
					return null;

				HybridDictionary hdReturn = (HybridDictionary)hd[oKey];
				return GetValue(hdReturn, arKey, ++nStartIdx, nLastIndex);
			}
		}

		virtual protected void RemoveValue(HybridDictionary hd, object[] arKey, int nStartIdx, int nLastIndex)
		{			
			object oKey = arKey[nStartIdx];
			if(nStartIdx == nLastIndex) // leef node?
			{
				if(hd.Contains(oKey))
				{
					// Emptied subtree dictionaries stay in place; Get through them still returns
					// null.
					hd.Remove(oKey);
					return ;
				}
				else
				{
                    // Unlike Get, a missing leaf is an error here.
                    throw new System.ApplicationException("Index does not contains value for this keys.");
				}
			}
			else // not leef, subtree node
			{
				HybridDictionary hdReturn = (HybridDictionary)hd[oKey];
				if(hdReturn == null)
					throw new System.ApplicationException("Index does not contains value for this keys.");
				RemoveValue(hdReturn, arKey, ++nStartIdx, nLastIndex);
			}
		}
	}
}
