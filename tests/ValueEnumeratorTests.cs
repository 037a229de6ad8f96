/*
 * Checks that ItemValueListEnumerator yields values, never keys, for generic dictionaries with
 * several key types, a Hashtable and a plain list, and that it can be enumerated more than once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 7: the values of any collection.</summary>
    public class ValueEnumeratorTests
    {
        private static List<T> Values<T>(ICollection icol)
        {
            // The List constructor walks the enumerator to its end.
            return new List<T>(new ItemValueListEnumerator<T>(icol));
        }

        [Fact]
        public void ValuesNeverKeysOfEveryKindOfCollection()
        {
            Guid guid = Guid.NewGuid();
            Hashtable hashtable = new Hashtable();
            hashtable.Add("key", "value");

            Assert.Equal(new[] { 1, 2 }, Values<int>(new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }));
            Assert.Equal(new[] { "x" }, Values<string>(new Dictionary<int, string> { { 7, "x" } }));
            Assert.Equal(new[] { "g" }, Values<string>(new Dictionary<Guid, string> { { guid, "g" } }));
            // A Hashtable enumerates key-value entries, and only the value is expected back.
            Assert.Equal(new[] { "value" }, Values<string>(hashtable));
            Assert.Equal(new[] { "p", "q" }, Values<string>(new List<string> { "p", "q" }));

            // Each enumeration starts again from the first value.
            ItemValueListEnumerator<int> itemvaluelistenumerator = new ItemValueListEnumerator<int>(new List<int> { 3, 4 });
            Assert.Equal(new[] { 3, 4 }, itemvaluelistenumerator);
            Assert.Equal(new[] { 3, 4 }, itemvaluelistenumerator);
        }
    }
}
