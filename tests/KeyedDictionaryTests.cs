/*
 * Checks the keyed synchronized dictionary from outside: entries are added under a text key, found
 * by that key, refused when the key repeats, and removed by the item they hold.
 */
using System;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 6: the keyed synchronized dictionary.</summary>
    public class KeyedDictionaryTests
    {
        [Fact]
        public void ItemsAreFoundByKeyRemovedByItemAndKeysStayUnique()
        {
            SynchronizedKeyedDictionarySimple<string, int> dict = new SynchronizedKeyedDictionarySimple<string, int>();
            dict.Add("one", 1);
            dict.Add("two", 2);

            Assert.True(dict.Contains("one"));
            // The indexer by key returns an entry whose Key property holds the added item 2, not
            // the text key "two".
            Assert.Equal(2, dict["two"].Key);
            // A repeated key raises ArithmeticException instead of replacing the entry.
            Assert.Throws<ArithmeticException>(() => dict.Add("one", 3));

            dict.Remove(1);
            Assert.False(dict.Contains("one"));
            Assert.Single(dict);
            // An item that no entry holds removes nothing.
            dict.Remove(9);
            Assert.Single(dict);
        }
    }
}
