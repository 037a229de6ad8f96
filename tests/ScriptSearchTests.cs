/*
 * Checks the search for text in SQL script that skips line comments, block comments, quoted
 * strings and bracketed names. Hits come back as the keys of a SortedList or as the first
 * position, and names are bracketed with their closing brackets escaped.
 */
using System;
using System.Collections;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 13: search script text outside comments and strings.</summary>
    public class ScriptSearchTests
    {
        /// <summary>
        /// Of the x's in this script, only the one after "select", the one in "x2" and the last one
        /// lie outside comments, strings and brackets.
        /// </summary>
        private static string s_sScript = "select x -- x here\n/* x */ 'x' [x] x2 x";

        [Fact]
        public void HitsInCommentsStringsAndBracketsAreSkipped()
        {
            string sText = s_sScript;
            // nLast is the position of the final x, one past the space before it.
            int nLast = sText.LastIndexOf(" x") + 1;
            int nInWord = sText.IndexOf("x2");

            // The hit positions are the sorted keys of the list; 7 is the x after "select ".
            SortedList sortedlist = TextWorker.FindNonCommented(ref sText, "x", 0, false, false);
            Assert.Equal(new[] { 7, nInWord, nLast }, new ArrayList(sortedlist.Keys).ToArray(typeof(int)));
            // Upper-case "X" finds position 7 by default, but with the last argument true it finds
            // nothing, so that flag makes the match case-sensitive.
            Assert.Equal(7, TextWorker.FindNonCommentedFirst(ref sText, "X"));
            Assert.Equal(-1, TextWorker.FindNonCommentedFirst(ref sText, "X", 0, true));
            // Starting at 8 skips the first hit and finds the x of "x2".
            Assert.Equal(nInWord, TextWorker.FindNonCommentedFirst(ref sText, "x", 8));

            // Whole words only: "x2" is no hit.
            Assert.Equal(nLast, TextWorker.FindNonCommentedWordFirst(ref sText, "x", 8));
            Assert.Equal(-1, TextWorker.FindNonCommentedWordFirst(ref sText, "here"));
            string sAlternatives = "INSERT INTO t; UPDATE t";
            // The pattern takes alternatives, and the upper-case keywords are found at 0 and 15.
            Assert.Equal(new[] { 0, 15 }, new ArrayList(TextWorker.FindNonCommented(ref sAlternatives, "insert|update", 0, false, true).Keys).ToArray(typeof(int)));

            // An invalid pattern such as "(" and a negative start both raise a plain Exception.
            Assert.Throws<Exception>(() => TextWorker.FindNonCommentedFirst(ref sText, "("));
            Assert.Throws<Exception>(() => TextWorker.FindNonCommentedFirst(ref sText, "x", -1));
        }

        [Fact]
        public void EscapedClosingBracketsStayInsideTheName()
        {
            string sOne = "SELECT [col]]select] FROM t";
            // The doubled closing bracket keeps "select" inside the name [col]]select], so
            // searching from 1 finds nothing.
            Assert.Equal(-1, TextWorker.FindNonCommentedFirst(ref sOne, "select", 1));
            // Only total and FROM lie outside the names; the ]] pairs in [b]]c] and [x]]] are
            // escapes that do not end the name.
            string sMany = "SELECT [a], total, [b]]c] FROM [x]]]";
            Assert.Equal(new[] { sMany.IndexOf("total"), sMany.IndexOf("FROM") },
                new ArrayList(TextWorker.FindNonCommented(ref sMany, "total|from", 0, false, false).Keys).ToArray(typeof(int)));
        }

        [Fact]
        public void NamesAreBracketedWithEscapedClosingBrackets()
        {
            // Each closing bracket is doubled and the name wrapped in brackets; a non-string value
            // is bracketed by its text, and empty text stays empty.
            Assert.Equal("[a]]b]", TextWorker.NameBracked("a]b"));
            Assert.Equal("[5]", TextWorker.NameBracked((object)5));
            Assert.Equal(string.Empty, TextWorker.NameBracked(string.Empty));
        }
    }
}
