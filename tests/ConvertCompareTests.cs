/*
 * Checks ConvertHelper's hex, binary, big-endian Int32 and string-joining conversions, and
 * CompareHelper's ranged byte compare and property copy, using literal inputs whose results are
 * traced in the asserts.
 */
using System.Collections.Specialized;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 8: convert and compare bytes and values.</summary>
    public class ConvertCompareTests
    {
        /// <summary>
        /// Has two plain properties and an indexer, so the copy can be seen to move just the plain
        /// values.
        /// </summary>
        private class Settings
        {
            public int Number { get; set; }
            public string Text { get; set; }
            // An indexer is skipped by TryCopyProperties.
            public int this[int nIndex] { get { return nIndex; } set { } }
        }

        private class DerivedSettings : Settings
        {
        }

        [Fact]
        public void HexBinaryAndBigEndianInt32()
        {
            Assert.Equal("0x0AFF", ConvertHelper.BytesToHexString(new byte[] { 0x0A, 0xFF }, true));
            // With false there is no "0x" prefix, and the range given by 1 and 9 yields only the
            // byte at index 1, FF.
            Assert.Equal("FF", ConvertHelper.BytesToHexString(new byte[] { 0x0A, 0xFF }, false, 1, 9));
            // 5 is 101 in binary, padded to eight digits.
            Assert.Equal("00000101", ConvertHelper.ByteToBinString(5));

            byte[] abyte = new byte[5];
            // 0x01020304 is written most significant byte first from index 1, leaving index 0 as
            // 0; reading back from index 1 restores it, and -2 round-trips as well, so the sign
            // survives.
            ConvertHelper.Int32ToByteArray(0x01020304, ref abyte, 1);
            Assert.Equal(new byte[] { 0, 1, 2, 3, 4 }, abyte);
            Assert.Equal(0x01020304, ConvertHelper.ByteArrayToInt32(ref abyte, 1));
            ConvertHelper.Int32ToByteArray(-2, ref abyte, 0);
            Assert.Equal(-2, ConvertHelper.ByteArrayToInt32(ref abyte, 0));

            StringCollection strings = new StringCollection();
            strings.AddRange(new[] { "", "a", "", "b" });
            string sNl = System.Environment.NewLine;
            // The leading empty string adds nothing, but the one between "a" and "b" is kept as a
            // blank line.
            Assert.Equal("a" + sNl + sNl + "b", ConvertHelper.StringCollectionToString(strings));
            Assert.Equal("a" + sNl + "b", ConvertHelper.StringArrayToString(new[] { "a", "b" }));
        }

        [Fact]
        public void ByteRangesCompareAndPropertiesCopy()
        {
            // The arguments 2, 1 and 1 compare {2,3} with {2,3}, which match though the first
            // bytes differ; the arguments 3, 0 and 0 take whole arrays, which differ in the last
            // byte.
            Assert.True(CompareHelper.CompareByteArrays(new byte[] { 1, 2, 3 }, new byte[] { 9, 2, 3 }, 2, 1, 1));
            Assert.False(CompareHelper.CompareByteArrays(new byte[] { 1, 2, 3 }, new byte[] { 1, 2, 4 }, 3, 0, 0));

            Settings settings = new Settings { Number = 4, Text = "t" };
            DerivedSettings derived = new DerivedSettings();
            // Copying to a derived type succeeds and sets both values; copying to an unrelated
            // string returns false instead of throwing.
            Assert.True(CompareHelper.TryCopyProperties(settings, derived));
            Assert.Equal(4, derived.Number);
            Assert.Equal("t", derived.Text);
            Assert.False(CompareHelper.TryCopyProperties(settings, "not related"));
        }
    }
}
