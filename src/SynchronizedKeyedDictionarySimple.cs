/*
 * Keeps items under unique keys in a synchronized keyed collection, storing each entry as a pair
 * whose Key is the item and whose Value is the key. Lookup by key goes through GetKeyForItem, and
 * Remove by item scans the list under the same lock.
 */
using System;
using System.Collections.Generic;

namespace Quest.Compare.General.Sys
{
	public sealed class SynchronizedKeyedDictionarySimple<TKey, TItem>
    : SynchronizedKeyedCollection<TKey, KeyValuePair<TItem, TKey>>
	{
    public void Add(TKey tkey, TItem titem)
    {
      this.Add(new KeyValuePair<TItem, TKey>(titem, tkey));
    }

    public void Remove(TItem titem)
    {
      lock (SyncRoot)
      {
        // When no entry holds titem, nIndex is -1 and nothing is removed.
        int nIndex = Items.FindIndex(keyValuePairPar =>
          EqualityComparer<TItem>.Default.Equals(keyValuePairPar.Key, titem));
        if (nIndex >= 0)
          RemoveItem(nIndex);
      }
    }

    protected override TKey GetKeyForItem(KeyValuePair<TItem, TKey> keyValuePairItem)
    {
      return keyValuePairItem.Value;
    }

    protected override void SetItem(int index, KeyValuePair<TItem, TKey> keyValuePairItem)
    {
      // An entry may be replaced by one with the same key; only a key held by another entry is
      // rejected.
      if (!EqualityComparer<TKey>.Default.Equals(this[index].Value, keyValuePairItem.Value) &&
        Contains(keyValuePairItem.Value))
        throw new ArithmeticException(
          String.Format("'item' parameter key: '{0}' is present already", keyValuePairItem.Value));

      base.SetItem(index, keyValuePairItem);
    }

    protected override void InsertItem(int index, KeyValuePair<TItem, TKey> keyValuePairItem)
    {
      // Every insert passes through here, so adding a key that is already present raises
      // ArithmeticException.
      if (Contains(keyValuePairItem.Value))
        throw new ArithmeticException(
          String.Format("'item' parameter key: '{0}' is present already", keyValuePairItem.Value));

      base.InsertItem(index, keyValuePairItem);
    }
	}
}
