/*
 * Checks the edit-distance comparer on strings, on byte arrays cut into fixed-size items and on
 * streams, then the word-based text comparer. Each compare returns the distance and, through out
 * arrays, the positions of matched items in each input. The word tests run in order, because
 * prepared search state carries from one SearchItemNext call to the next.
 */
using System.IO;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 12: edit distance and matched items.</summary>
    public class TextCompareTests
    {
        [Fact]
        public void DistanceAndMatchedPositionsOfStringsBytesAndStreams()
        {
            int[] anFirst, anSecond;
            string sFirst = "abc", sSecond = "ac";
            // "abc" to "ac" takes one deletion, of b. The matches are a at 0 and 0, and c at 2 and
            // 1.
            Assert.Equal(1, StrCompareByWagner.Compare(ref sFirst, ref sSecond, 1, out anFirst, out anSecond));
            Assert.Equal(new[] { 0, 2 }, anFirst);
            Assert.Equal(new[] { 0, 1 }, anSecond);

            // Items of two bytes; the odd trailing byte is no item.
            byte[] abyteFirst = { 1, 1, 2, 2, 3 }, abyteSecond = { 1, 1, 3, 3 };
            // The items are (1,1),(2,2) against (1,1),(3,3). The first items match and the second
            // pair needs one substitution, giving distance 1.
            Assert.Equal(1, StrCompareByWagner.Compare(ref abyteFirst, ref abyteSecond, 2, out anFirst, out anSecond));
            Assert.Equal(new[] { 0 }, anFirst);
            Assert.Equal(new[] { 0 }, anSecond);

            long[] alFirst, alSecond;
            // The stream overload gives the distance and positions as longs, with the same result
            // as the string case.
            Assert.Equal(1L, StrCompareByWagner.Compare(new MemoryStream(new byte[] { 1, 2, 3 }), new MemoryStream(new byte[] { 1, 3 }), 1, out alFirst, out alSecond));
            Assert.Equal(new[] { 0L, 2L }, alFirst);
            Assert.Equal(new[] { 0L, 1L }, alSecond);

            // An input shorter than one item matches nothing; the distance is the other's item count.
            byte[] abyteShort = { 1 };
            // The single byte makes no whole item, so zero items stand against two and the
            // distance is 2.
            Assert.Equal(2, StrCompareByWagner.Compare(ref abyteShort, ref abyteSecond, 2, out anFirst, out anSecond));
            Assert.Empty(anFirst);
            Assert.Empty(anSecond);
            string sEmpty = string.Empty;
            // "abc" against an empty string needs three deletions.
            Assert.Equal(3, StrCompareByWagner.Compare(ref sFirst, ref sEmpty, 1, out anFirst, out anSecond));
            Assert.Empty(anFirst);
            Assert.Equal(2L, StrCompareByWagner.Compare(new MemoryStream(), new MemoryStream(new byte[] { 1, 3 }), 1, out alFirst, out alSecond));
            Assert.Empty(alSecond);
        }

        [Fact]
        public void WordsGetSharedIDsPositionsAndSearch()
        {
            string sFirst = "a b a", sSecond = "b";
            // The first text has the words a, b, a and the second has only b.
            TextsComparerByWords textscomparer = new TextsComparerByWords(ref sFirst, ref sSecond);
            int[] anFirst, anSecond;

            // Both a words are deleted, giving distance 2. The b at word 1 matches the b at word
            // 0.
            Assert.Equal(2, textscomparer.Compare(out anFirst, out anSecond));
            Assert.Equal(new[] { 1 }, anFirst);
            Assert.Equal(new[] { 0 }, anSecond);
            // The length counts words, not characters.
            Assert.Equal(3, textscomparer.LengthFirst);
            // Equal words share an id and different words get different ids.
            Assert.Equal(textscomparer.GetItemSecond(0), textscomparer.GetItemFirst(1));
            Assert.NotEqual(textscomparer.GetItemFirst(0), textscomparer.GetItemFirst(1));
            int nTextPos = 0, nLength = 0;
            // This overload also reports where the word sits in the text: the third word of "a b
            // a" starts at character 4 and is 1 long.
            Assert.Equal(textscomparer.GetItemFirst(0), textscomparer.GetItemFirst(2, ref nTextPos, ref nLength));
            Assert.Equal(4, nTextPos);
            Assert.Equal(1, nLength);

            Assert.True(textscomparer.SearchItemPrepareFirst("a"));
            // Each next call returns the id and position of the following occurrence: 0, then 4,
            // then int.MinValue once none are left.
            Assert.Equal(textscomparer.GetItemFirst(0), textscomparer.SearchItemNextFirst(out nTextPos, out nLength));
            Assert.Equal(0, nTextPos);
            textscomparer.SearchItemNextFirst(out nTextPos, out nLength);
            Assert.Equal(4, nTextPos);
            Assert.Equal(int.MinValue, textscomparer.SearchItemNextFirst(out nTextPos, out nLength));
            // An absent word makes prepare return false, and next gives int.MinValue at once.
            Assert.False(textscomparer.SearchItemPrepareSecond("missing"));
            Assert.Equal(int.MinValue, textscomparer.SearchItemNextSecond(out nTextPos, out nLength));
        }
    }
}
