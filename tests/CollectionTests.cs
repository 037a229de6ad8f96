/*
 * Exercises the collection types through xUnit facts: SortedListAdv window searches and
 * value-to-key lookups, the auto-ID collections SortedListAuto and ItemsAutoCollection, and the
 * name-indexed NamedAutoCollection. Each fact builds its own collections. The IDs, however, come
 * from a sequence shared across instances, as the first two Adds on separate lists show. The
 * element subclasses declared here let the facts see when OnCreated runs and how CreateItem treats
 * a type that lacks a parameterless constructor.
 */
using System;
using Quest.Compare.General.Sys;
using Quest.Compare.General.SysInterfaces;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 4: sorted, auto-ID and named collections.</summary>
    public class CollectionTests
    {
        /// <summary>
        /// Records the ID it holds when OnCreated runs, so the test can check that the ID is
        /// already assigned by then.
        /// </summary>
        private class CountingElement : ItemsAutoCollection.Element
        {
            public int nCreatedID = -2;

            public override void OnCreated()
            {
                nCreatedID = GetID();
            }
        }

        /// <summary>
        /// Has only a constructor taking an int, so CreateItem cannot build it without arguments
        /// and is expected to throw ArgumentException.
        /// </summary>
        private class NoDefaultConstructor : ItemsAutoCollection.Element
        {
            public NoDefaultConstructor(int n)
            {
            }
        }

        [Fact]
        public void SortedListAdvSearchesInsideItsWindow()
        {
            SortedListAdv sortedlistadv = new SortedListAdv();
            // Keys 10, 20, 30, 40 and 50 sit at indexes 0 to 4; the first two arguments of Search
            // bound the window.
            foreach (int nKey in new[] { 10, 20, 30, 40, 50 })
                sortedlistadv.Add(nKey, "v" + nKey);

            // Key 20 is at index 1, inside the window given by 1 and 2, so its plain index comes
            // back.
            Assert.Equal(1, sortedlistadv.Search(1, 2, 20));
            // A key found outside the window gives the complement of its index.
            Assert.Equal(~1, sortedlistadv.Search(2, 1, 20));
            // Key 40 is at index 3, outside that window, so it comes back complemented as ~3.
            Assert.Equal(~3, sortedlistadv.Search(1, 2, 40));
            // A missing key gives the complement of the next larger key's index.
            Assert.Equal(~3, sortedlistadv.Search(0, -1, 35));
            // With no larger key in the window, the complement of the window's end.
            Assert.Equal(~2, sortedlistadv.Search(0, 2, 45));
            // 99 is larger than every key, and the static overload gives ~5, the complement of the
            // list's count.
            Assert.Equal(~5, SortedListAdv.Search(sortedlistadv, -3, -1, 99));
        }

        [Fact]
        public void KeyOfValueFindsTheNthOccurrence()
        {
            SortedListAdv sortedlistadv = new SortedListAdv();
            // Values are stored under keys 0, 10 through 50, so "x" sits under 20 and 50.
            string[] asValues = { "a", "b", "x", "c", "d", "x" };
            for (int nI = 0; nI < asValues.Length; nI++)
                sortedlistadv.Add(nI * 10, asValues[nI]);

            // The second argument is the zero-based occurrence: 0 gives 20 and 1 gives 50, while
            // an occurrence past the last, a negative one or an absent value all give null.
            Assert.Equal(20, sortedlistadv.KeyOfValue("x", 0));
            Assert.Equal(50, sortedlistadv.KeyOfValue("x", 1));
            Assert.Null(sortedlistadv.KeyOfValue("x", 2));
            Assert.Null(sortedlistadv.KeyOfValue("x", -1));
            Assert.Null(sortedlistadv.KeyOfValue("missing", 0));
        }

        [Fact]
        public void AutoCollectionsGiveUniqueIDsAndCallOnCreated()
        {
            SortedListAuto sortedlistautoFirst = new SortedListAuto();
            SortedListAuto sortedlistautoSecond = new SortedListAuto();
            // The second list's first Add gets the ID right after the first list's, so the counter
            // is not per instance.
            int nFirst = sortedlistautoFirst.Add("a");
            int nSecond = sortedlistautoSecond.Add("b");
            Assert.Equal(nFirst + 1, nSecond);
            // The caller's key is replaced by the next ID.
            sortedlistautoFirst.Add(1000000, "c");
            // Index 1 is the second entry in key order, which holds the highest ID handed out so
            // far.
            Assert.Equal(nSecond + 1, (int)sortedlistautoFirst.GetKey(1));

            ItemsAutoCollection itemsautocol = new ItemsAutoCollection();
            // CreateItem builds the element from its type and returns the new ID, which also
            // indexes the collection; by the time it returns, OnCreated has run with GetID already
            // equal to that ID.
            int nID = itemsautocol.CreateItem(typeof(CountingElement));
            CountingElement element = (CountingElement)itemsautocol[nID];
            Assert.Equal(nID, element.GetID());
            Assert.Equal(nID, element.nCreatedID);
            // Add accepts only Element instances, and the overload that takes a key throws
            // NotImplementedException even for an element.
            Assert.Throws<ArgumentException>(() => itemsautocol.Add("not an element"));
            Assert.Throws<NotImplementedException>(() => itemsautocol.Add(1, new CountingElement()));
            Assert.Throws<ArgumentException>(() => itemsautocol.CreateItem(typeof(NoDefaultConstructor)));
        }

        [Fact]
        public void NamedAutoCollectionFindsAndRemovesByName()
        {
            NamedAutoCollection namedautocol = new NamedAutoCollection();
            // Elements here carry a short name and a full name; lookups go by the short name, and
            // GetByName returns the same object that the ID indexer gives.
            int nX = namedautocol.CreateItem(typeof(NamedAutoCollection.Element), "x", "full.x");
            int nY = namedautocol.CreateItem(typeof(NamedAutoCollection.Element), "y", "full.y");

            Assert.True(namedautocol.ContainsName("x"));
            Assert.Same(namedautocol[nX], namedautocol.GetByName("x"));
            Assert.Equal("full.y", ((IFullNamedObject)namedautocol.GetByName("y")).FullName);
            // A plain ItemsAutoCollection.Element without a name is rejected.
            Assert.Throws<ArgumentException>(() => namedautocol.Add(new ItemsAutoCollection.Element()));

            // Removal by ID, by index and by Clear each also drops the name, so ContainsName turns
            // false; after x is removed, y is the only entry, so RemoveAt(0) removes y.
            namedautocol.Remove(nX);
            Assert.False(namedautocol.ContainsName("x"));
            namedautocol.RemoveAt(0);
            Assert.False(namedautocol.ContainsName("y"));
            namedautocol.CreateItem(typeof(NamedAutoCollection.Element), "z", "full.z");
            namedautocol.Clear();
            Assert.False(namedautocol.ContainsName("z"));
        }
    }
}
