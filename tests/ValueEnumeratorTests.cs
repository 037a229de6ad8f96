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
        private static List<T> Values<T>(ICollection icol, CollectionHelper.CollectionTypes collectiontypes)
        {
            ItemValueListEnumerator<T> enumerator = new ItemValueListEnumerator<T>(icol);
            Assert.Equal(collectiontypes, enumerator.CollectionType);
            return new List<T>(enumerator);
        }

        [Fact]
        public void ValuesNeverKeysOfEveryKindOfCollection()
        {
            Guid guid = Guid.NewGuid();
            Hashtable hashtable = new Hashtable();
            hashtable.Add("key", "value");

            Assert.Equal(new[] { 1, 2 }, Values<int>(new Dictionary<string, int> { { "a", 1 }, { "b", 2 } },
                CollectionHelper.CollectionTypes.IDictionaryByStringCollection));
            Assert.Equal(new[] { "x" }, Values<string>(new Dictionary<int, string> { { 7, "x" } },
                CollectionHelper.CollectionTypes.IDictionaryByIntCollection));
            Assert.Equal(new[] { "g" }, Values<string>(new Dictionary<Guid, string> { { guid, "g" } },
                CollectionHelper.CollectionTypes.IDictionaryByGuidCollection));
            Assert.Equal(new[] { "value" }, Values<string>(hashtable, CollectionHelper.CollectionTypes.IDictionaryCollection));
            Assert.Equal(new[] { "p", "q" }, Values<string>(new List<string> { "p", "q" },
                CollectionHelper.CollectionTypes.ICollectionCollection));
        }
    }
}
