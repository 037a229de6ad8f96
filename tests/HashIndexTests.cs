/*
 * Exercises HashIndex, which maps keys made of several parts to values. The first Add fixes how
 * many parts every key must have, and Get returns null for absent keys. Remove on an index that
 * was never filled does nothing, but removing a key that is already gone throws
 * ApplicationException.
 */
using System;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 5: the multi-part key index.</summary>
    public class HashIndexTests
    {
        [Fact]
        public void MultiPartKeysAddGetAndRemove()
        {
            HashIndex hashindex = new HashIndex();
            Assert.Null(hashindex.Get(new object[] { "a" }));
            hashindex.Remove(new object[] { "a" });

            hashindex.Add(new object[] { "a", "b" }, 1);
            // The extra numbers pick parts "a" and "c" out of a longer array, both for this Add
            // and for the Get that finds 2.
            hashindex.Add(new object[] { "x", "a", "c" }, 1, 2, 2);
            Assert.Equal(1, hashindex.Get(new object[] { "a", "b" }));
            Assert.Equal(2, hashindex.Get(new object[] { "a", "c", "y" }, 0, 1));
            Assert.Null(hashindex.Get(new object[] { "a", "z" }));
            // A missing last part and a missing first part both give null rather than throwing.
            Assert.Null(hashindex.Get(new object[] { "q", "z" }));

            // The first Add fixed the depth at two parts.
            Assert.Throws<ArgumentException>(() => hashindex.Add(new object[] { "a" }, 3));
            // Three parts and zero parts both conflict with the fixed depth of two, as does the
            // single part above.
            Assert.Throws<ArgumentException>(() => hashindex.Get(new object[] { "a", "b", "c" }));
            Assert.Throws<ArgumentException>(() => hashindex.Get(new object[0]));
            Assert.Throws<ArgumentNullException>(() => hashindex.Add(null, 3));

            hashindex.Remove(new object[] { "a", "b" });
            Assert.Null(hashindex.Get(new object[] { "a", "b" }));
            Assert.Throws<ApplicationException>(() => hashindex.Remove(new object[] { "a", "b" }));
        }
    }
}
