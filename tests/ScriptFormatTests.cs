/*
 * Checks the text helpers that cut byte data into hex lines and text into quoted script lines of
 * bounded width. It also covers replacing substrings and characters, padding numbers for sorting,
 * naming sizes in K, M and G, and levelling two blocks of text.
 */
using System;
using System.Linq;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 14: format script and hex text.</summary>
    public class ScriptFormatTests
    {
        private static string Hex(byte[] abyte, int nStart, int nCount)
        {
            // BitConverter writes bytes as upper-case pairs joined by dashes; removing the dashes
            // gives the expected hex text.
            return BitConverter.ToString(abyte, nStart, nCount).Replace("-", string.Empty);
        }

        [Fact]
        public void HexLinesAreCutToTheWidth()
        {
            // The bytes run from 0 to 99, so each hex pair in the expected text is known.
            byte[] abyte = Enumerable.Range(0, 100).Select(n => (byte)n).ToArray();

            // Width 100 less the postfix leaves 49 bytes, rounded down to a multiple of 2^3: 48.
            Assert.Equal("0x" + Hex(abyte, 0, 48) + ",\r\n" + Hex(abyte, 48, 48) + ",\r\n" + Hex(abyte, 96, 4),
                TextWorker.ConvertToHexLines(abyte, "0x", ",", 100, 0, 3));
            // The first line holds 8 bytes more than the 32 of the others.
            Assert.Equal(Hex(abyte, 0, 40) + "\n" + Hex(abyte, 40, 32) + "\n" + Hex(abyte, 72, 28),
                TextWorker.ConvertToHexLines(abyte, null, null, 64, 8, 0, "\n"));
            // The first line keeps to the width too.
            Assert.Equal(Hex(abyte, 0, 25) + "\n" + Hex(abyte, 25, 25) + "\n" + Hex(abyte, 50, 25) + "\n" + Hex(abyte, 75, 25),
                TextWorker.ConvertToHexLines(abyte, null, null, 50, 0, 0, "\n"));
            // No bytes give an empty string, even with a postfix.
            Assert.Equal(string.Empty, TextWorker.ConvertToHexLines(new byte[0], null, " \\", 33, 0, 0));
        }

        [Fact]
        public void ScriptLinesKeepPrefixesAndNeverSplitAReplacement()
        {
            string sLong = new string('a', 70);
            // At width 40 the first line holds the prefix "N'" and 38 characters, and the other 32
            // follow on the next line without a prefix, closed by the quote.
            Assert.Equal("N'" + new string('a', 38) + "'+\r\n" + new string('a', 32) + "'",
                TextWorker.ConvertToScriptLines(sLong, new string[0], new string[0], "N'", "'+", "'", 40, TextWorker.MultilinesModes.None, 0));
            // SetFirstLineLength fixes the first line at 33 characters, and the remaining 37 fit
            // on the second line.
            Assert.Equal("N'" + new string('a', 33) + "'+\r\n" + new string('a', 37) + "'",
                TextWorker.ConvertToScriptLines(sLong, new string[0], new string[0], "N'", "'+", "'", 40, TextWorker.MultilinesModes.SetFirstLineLength, 33));

            // The doubled quote would cross the 38th character, so the line ends before it.
            string sQuoted = new string('a', 37) + "'" + new string('b', 10);
            Assert.Equal("N'" + new string('a', 37) + "'+\r\n''" + new string('b', 10) + "'",
                TextWorker.ConvertToScriptLines(sQuoted, new[] { "'" }, new[] { "''" }, "N'", "'+", "'", 40, TextWorker.MultilinesModes.None, 0));

            string sText = "ab\ncd";
            // Text with a newline but no overlong line is not split; the newline stays inside the
            // quotes.
            Assert.Equal("N'ab\ncd'", TextWorker.ConvertTextToScriptLines(ref sText, null, new string[0], new string[0], "N'", "'+", "'", 40, TextWorker.MultilinesModes.None, 0));
            // Only the first input line is shifted; later ones take the full width.
            sText = "ab\n" + new string('c', 70);
            // At width 60 the 70-character second input line splits into 58 and 12 characters.
            Assert.Equal("N'ab\n" + new string('c', 58) + "'+\r\n" + new string('c', 12) + "'",
                TextWorker.ConvertTextToScriptLines(ref sText, null, new string[0], new string[0], "N'", "'+", "'", 60, TextWorker.MultilinesModes.ShiftFirstLine, -2));
            // Each search string is replaced by the string at the same index: tabs are removed,
            // and a quote is doubled.
            Assert.Equal("abc", TextWorker.ReplaceSubtrings("a\tb\tc", null, new[] { "\t" }, new[] { "" }));
            Assert.Equal("it''s", TextWorker.ReplaceSubtrings("it's", null, new[] { "'" }, new[] { "''" }));
            // One replacement character serves for both ':' and '*'.
            Assert.Equal("a_b_c", TextWorker.ReplaceChars("a:b*c", new[] { ':', '*' }, new[] { '_' }));
        }

        [Fact]
        public void NumbersArePaddedAndSizesNamed()
        {
            // IntToSortable pads to the given width with zeros or the given character, never cuts
            // a longer number, and gives an empty string for a negative one.
            Assert.Equal("005", TextWorker.IntToSortable(5, 3));
            Assert.Equal("1234", TextWorker.IntToSortable(1234, 3));
            Assert.Equal("  7", TextWorker.IntToSortable(7, 3, ' '));
            Assert.Equal(string.Empty, TextWorker.IntToSortable(-1, 3));

            // A unit is named only when the size divides evenly, as 2048 is 2K and 3 * 1024 * 1024
            // is 3M, while 1500 stays a plain number; with false, 1536 shows as 1.5 in fixed
            // format with K.
            Assert.Equal("2K", TextWorker.IntToKbOrMb(2048));
            Assert.Equal("3M", TextWorker.IntToKbOrMb(3 * 1024 * 1024));
            Assert.Equal("1500", TextWorker.IntToKbOrMb(1500));
            Assert.Equal((1.5).ToString("f") + "K", TextWorker.IntToKbOrMb(1536, false));
            // IntToKbOrMbOrGb adds G: 1 << 30 is 1G and 5 << 19, 2621440 bytes, is 2.5M, while
            // IntToKbOrMb stops at M, so 5L << 30 reads 5120M.
            Assert.Equal("1G", TextWorker.IntToKbOrMbOrGb(1 << 30, true));
            Assert.Equal((2.5).ToString("f") + "M", TextWorker.IntToKbOrMbOrGb(5 << 19, false));
            Assert.Equal("5G", TextWorker.IntToKbOrMbOrGb(5L << 30, true));
            Assert.Equal("5120M", TextWorker.IntToKbOrMb(5L << 30, true));

            string sOne = "a\nb", sTwo = "c";
            // LevelBlocks pads the block with fewer line breaks: "a\nb" has one, so "c" gets one
            // CRLF appended, and the first block stays as it is.
            TextWorker.LevelBlocks(ref sOne, ref sTwo);
            Assert.Equal("c\r\n", sTwo);
            Assert.Equal("a\nb", sOne);
        }
    }
}
