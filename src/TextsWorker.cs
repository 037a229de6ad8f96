using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Helper methods for processing texts of scripts.
	/// </summary>
	[Serializable]
	public class TextWorker
	{
        [Flags]
        public enum MultilinesModes
        {
            None = 0,
            SetFirstLineLength = 1,
            ShiftFirstLine = 2
        };

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sText">String for search.</param>
        /// <param name="sExpression">Regular expression to search.</param>
        /// <returns>First finded index in 0-coordinate or -1 if nothing was found.</returns>
        public static int FindNonCommentedWordFirst(ref string sText, string sExpression)
        {
            return (FindNonCommentedWordFirst(ref sText, sExpression, 0, false));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sText">String for search.</param>
        /// <param name="sExpression">Regular expression to search.</param>
        /// <param name="nStartIndex">Index of string search start.</param>
        /// <returns>First finded index in 0-coordinate or -1 if nothing was found.</returns>
        public static int FindNonCommentedWordFirst(ref string sText, string sExpression, int nStartIndex)
        {
            return (FindNonCommentedWordFirst(ref sText, sExpression, nStartIndex, false));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sText">String for search.</param>
        /// <param name="sExpression">Regular expression to search.</param>
        /// <param name="nStartIndex">Index of string search start.</param>
        /// <param name="bCaseSensitive">Whether letter's case will be useb during search.</param>
        /// <returns>First finded index in 0-coordinate or -1 if nothing was found.</returns>
        public static int FindNonCommentedWordFirst(ref string sText, string sExpression, int nStartIndex, bool bCaseSensitive)
        {
            if ((sText == null)
                || (sExpression == null)
                || (nStartIndex < 0)
                )
                throw(new Exception("Wrong parameters in \"FindNonCommented\" function"));

            // This passes bMatchWholeWord = true, so a hit that touches a word character on either
            // side is not counted.
            SortedList slResult = FindNonCommented(ref sText, sExpression, nStartIndex, bCaseSensitive, true);

            if (slResult.Count == 0)
                return (-1);
            
            return ((int)(slResult.GetKey(0)));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sText">String for search.</param>
        /// <param name="sExpression">Regular expression to search.</param>
        /// <returns>First finded index in 0-coordinate or -1 if nothing was found.</returns>
        public static int FindNonCommentedFirst(ref string sText, string sExpression)
        {
            return (FindNonCommentedFirst(ref sText, sExpression, 0, false));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sText">String for search.</param>
        /// <param name="sExpression">Regular expression to search.</param>
        /// <param name="nStartIndex">Index of string search start.</param>
        /// <returns>First finded index in 0-coordinate or -1 if nothing was found.</returns>
        public static int FindNonCommentedFirst(ref string sText, string sExpression, int nStartIndex)
        {
            return (FindNonCommentedFirst(ref sText, sExpression, nStartIndex, false));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sText">String for search.</param>
        /// <param name="sExpression">Regular expression to search.</param>
        /// <param name="nStartIndex">Index of string search start.</param>
        /// <param name="bCaseSensitive">Whether letter's case will be useb during search.</param>
        /// <returns>First finded index in 0-coordinate or -1 if nothing was found.</returns>
        public static int FindNonCommentedFirst(ref string sText, string sExpression, int nStartIndex, bool bCaseSensitive)
        {
            if ((sText == null)
                || (sExpression == null)
                || (nStartIndex < 0)
                )
                throw(new Exception("Wrong parameters in \"FindNonCommented\" function"));

            // This passes bMatchWholeWord = false, so a hit may sit inside a longer word.
            SortedList slResult = FindNonCommented(ref sText, sExpression, nStartIndex, bCaseSensitive, false);

            if (slResult.Count == 0)
                return (-1);
            
            return ((int)(slResult.GetKey(0)));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sText">String for search.</param>
        /// <param name="sExpression">Regular expression to search.</param>
        /// <param name="nStartIndex">Index of string search start.</param>
        /// <param name="bCaseSensitive">Whether letter's case will be useb during search.</param>
        /// <returns>SortedList of all found results where each key is index in 0-coordinate and its corresponding value is string that match.</returns>
        public static SortedList FindNonCommented(ref string sText, string sExpression, int nStartIndex, bool bCaseSensitive, bool bMatchWholeWord)
        {
            if ((sText == null)
                || (sExpression == null)
                || (nStartIndex < 0)
                )
                throw(new Exception("Wrong parameters in \"FindNonCommented\" function"));

            SortedList sl = new SortedList();

            // Singleline lets "." match "\n". This is what lets a block comment or a quoted string
            // span several lines. Line comments stop at the "\n" only because "--.*?\n" is lazy.
            RegexOptions ropts = (bCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase) | RegexOptions.Singleline;
            Regex rie;
            try
            {
                // The pattern is a list of alternatives, and the regex engine takes the leftmost
                // match and the first alternative that fits there. A line comment, block comment,
                // quoted string or bracketed name that starts before a term swallows that term, so
                // only text outside them reaches the "match" group.
                rie = new Regex(
                    "(--.*?\\n)|" +
                    "(--.*?\\z)|" +
                    @"(/\*.*?\*/)|" +
                    "('.*?')|" +
                    @"((?<=\[)(\]\]|[^\]])+(?=\]))" +
                    (bMatchWholeWord ? @"|(\w(?:" + sExpression + @"))|((?:" + sExpression + @")\w)" : string.Empty) +
                    "|(?<match>" + sExpression + ")" 
                    , ropts);
                
            }
            catch (Exception)
            {
                // Any failure to build the pattern, most often invalid syntax in sExpression, is
                // re-thrown as a plain Exception that names the expression.
                throw(new Exception("Error: regular expression \"" + sExpression + "\" is wrong"));
            }

            MatchCollection mc = rie.Matches(sText);
            // Only the named "match" group is recorded. Every other alternative matches just so
            // that its text is skipped.
            foreach (Match m in mc) // Common anti-commenting loop
            {
                // Save non-commented functions and their order
                if (m.Groups["match"].Success
                    && (m.Groups["match"].Value.Length != 0)
                    && (m.Groups["match"].Index >= nStartIndex)
                    )
                {
                    // SortedList.Add throws on a duplicate key. Regex matches never overlap, so
                    // each index appears only once. The keys are sorted, so key 0 is the earliest
                    // match.
                    sl.Add(m.Groups["match"].Index,
                        m.Groups["match"].Value
                        );
                }
            }

            return (sl);
        }

        /// <summary>
        /// Default length of a script string.
        /// </summary>
        public static int DefaultScriptStringLength
        {
            [DebuggerStepThrough]
            get
            {
                // This is the initial capacity for a new StringBuilder in
                // ConvertTextToScriptLines. In ConvertToScriptLines it is also padding added to
                // the capacity estimate.
                return (1016);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public static string CarrierReturn
        {
            [DebuggerStepThrough]
            get
            {
                return ("\r\n");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public static string DetectLineEnd
        {
            [DebuggerStepThrough]
            get
            {
                // This is the line separator that ConvertTextToScriptLines splits on when the
                // caller passes no sLineEnd.
                return ("\n");
            }
        }

        /// <summary>
        /// Shows object name in SQL Server language.
        /// </summary>
        /// <param name="Name">Object name.</param>
        /// <returns>Brackets object name in SQL Server language.</returns>
        public static string NameBracked(object Name)
        {
            // Name must not be null, because ToString is called on it directly.
            return (NameBracked(Name.ToString()));
        }

        /// <summary>
        /// Shows object name in SQL Server language.
        /// </summary>
        /// <param name="Name">Object name.</param>
        /// <returns>Brackets object name in SQL Server language.</returns>
        public static string NameBracked(string Name)
        {
            // A null or empty name is returned without brackets. It does not become "[]".
            if ((Name == null) || (Name == string.Empty))
                return (Name);

            // A "]" inside the name is doubled, the way SQL Server escapes it inside brackets. For
            // example, a]b becomes [a]]b].
            return ("[" + Name.Replace("]", "]]") + "]");
        }

        public static string IntToSortable(int nValue, int nLength)
        {
            return (IntToSortable(nValue, nLength, '0'));
        }

        /// <summary>
        /// Converts integer value into string of desired length, like: (5, 3) -> "005" and (15, 5) -> "00015".
        /// </summary>
        /// <param name="nValue">Value to be sortable, which is converted to string.</param>
        /// <param name="nLength">Length to which integer must be converted.</param>
        /// <returns>Sortable representation of nValue.</returns>
        public static string IntToSortable(int nValue, int nLength, char chAdd)
        {
            // Negative values give an empty string and are not padded.
            if (nValue < 0)
                return (string.Empty);

            string sValue = nValue.ToString();
            
            // One pad character is added for each power of ten from 10 to 10^(nLength-1) that
            // nValue is below. For example, (5, 3): 5 < 10 and 5 < 100 gives "005". (1234, 3)
            // gives "1234" and is never cut. nLength <= 1 adds no padding.
            for (int ct = 1; ct < nLength; ct++)
            {
                // Zero is below every power, so (0, 3) gives "000".
                if (nValue < Math.Pow(10, ct))
                    sValue = chAdd + sValue;
            }

            return (sValue);
        }

        /// <summary>
        /// Represents integral value as number of byte and appends letter behind: with K for kilobytes, with M for megabytes.
        /// </summary>
        /// <param name="Val">Initial integral value to be converted.</param>
        /// <returns>String representation of integer value (number or byte).</returns>
        public static string IntToKbOrMb(int Val)
        {
            return (IntToKbOrMb(Val, true));
        }

        /// <summary>
        /// Represents integral value as number of byte and appends letter behind: with K for kilobytes, with M for megabytes.
        /// </summary>
        /// <param name="Val">Initial integral value to be converted.</param>
        /// <param name="IsWhole">If does not complicate representation, returns whole value.</param>
        /// <returns>String representation of integer value (number or byte).</returns>
        public static string IntToKbOrMb(int Val, bool IsWhole)
        {
            string sAfterDot = Val.ToString();

            if (IsWhole)
                if ((Val >= 1024) && (Val % 1024 == 0))
                {
					Val /= 1024; 
					sAfterDot = Val.ToString() + "K";
                    if ((Val >= 1024) && (Val % 1024 == 0))
                    {
						Val /= 1024; 
						sAfterDot = Val.ToString() + "M";
                    }
                }
                else;
            else
            {
                // The non-whole mode divides as a double and formats with "f". That format uses
                // the current culture and, by default, two decimals, so 1536 gives "1.50K" in the
                // invariant culture.
                double SmartVal = Val;
                if (SmartVal >= 1024)
                {
					SmartVal /= 1024; 
					sAfterDot = SmartVal.ToString("f") + "K";
                    if (SmartVal >= 1024)
                    {
						SmartVal /= 1024;
						sAfterDot = SmartVal.ToString("f") + "M";

					}
                }
                else;
            }

            return (sAfterDot);
        }

        /// <summary>
        /// Represents integral value as number of byte and appends letter behind: with K for kilobytes, with M for megabytes, with G for gigabytes.
        /// </summary>
        /// <param name="Val">Initial integral value to be converted.</param>
        /// <param name="IsWhole">If does not complicate representation, returns whole value.</param>
        /// <returns>String representation of integer value (number or byte).</returns>
        public static string IntToKbOrMbOrGb(int Val, bool IsWhole)
        {
            string sAfterDot = Val.ToString();

            if (IsWhole)
                if ((Val >= 1024) && (Val % 1024 == 0))
                {
					Val /= 1024;
					sAfterDot = Val.ToString() + "K";
                    if ((Val >= 1024) && (Val % 1024 == 0))
                    {
						Val /= 1024; 
						sAfterDot = Val.ToString() + "M";
                        if ((Val >= 1024) && (Val % 1024 == 0))
                        {
							Val /= 1024;
							sAfterDot = Val.ToString() + "G";
						}
                    }
                }
                else;
            else
            {
                double SmartVal = Val;
                if (SmartVal >= 1024)
                {
					SmartVal /= 1024; 
					sAfterDot = SmartVal.ToString("f") + "K";
                    if (SmartVal >= 1024)
                    {
						SmartVal /= 1024;
						sAfterDot = SmartVal.ToString("f") + "M";
                        if (SmartVal >= 1024)
                        {
							SmartVal /= 1024;
							sAfterDot = SmartVal.ToString("f") + "G";
						}
                    }
                }
                else;
            }

            return (sAfterDot);
        }

        /// <summary>
        /// Represents integral value as number of byte and appends letter behind: with K for kilobytes, with M for megabytes.
        /// </summary>
        /// <param name="Val">Initial integral value to be converted.</param>
        /// <param name="IsWhole">If does not complicate representation, returns whole value.</param>
        /// <returns>String representation of integer value (number or byte).</returns>
        public static string IntToKbOrMb(Int64 Val, bool IsWhole)
        {
            string sAfterDot = Val.ToString();

            if (IsWhole)
                if ((Val >= 1024) && (Val % 1024 == 0))
                {
					Val /= 1024;
					sAfterDot = Val.ToString() + "K";
                    if ((Val >= 1024) && (Val % 1024 == 0))
                    {
						Val /= 1024;
						sAfterDot = Val.ToString() + "M";
					}
                }
                else;
            else
            {
                double SmartVal = Val;
                if (SmartVal >= 1024)
                {
					SmartVal /= 1024;
					sAfterDot = SmartVal.ToString("f") + "K";
                    if (SmartVal >= 1024)
                    {
						SmartVal /= 1024;
						sAfterDot = SmartVal.ToString("f") + "M";
					}
                }
                else;
            }

            return (sAfterDot);
        }

        /// <summary>
        /// Represents integral value as number of byte and appends letter behind: with K for kilobytes, with M for megabytes, with G for gigabytes.
        /// </summary>
        /// <param name="Val">Initial integral value to be converted.</param>
        /// <param name="IsWhole">If does not complicate representation, returns whole value.</param>
        /// <returns>String representation of integer value (number or byte).</returns>
        public static string IntToKbOrMbOrGb(Int64 Val, bool IsWhole)
        {
            string sAfterDot = Val.ToString();

            if (IsWhole)
                if ((Val >= 1024) && (Val % 1024 == 0))
                {
					Val /= 1024;
					sAfterDot = Val.ToString() + "K";
                    if ((Val >= 1024) && (Val % 1024 == 0))
                    {
						Val /= 1024;
						sAfterDot = Val.ToString() + "M";
                        if ((Val >= 1024) && (Val % 1024 == 0))
                        {
							Val /= 1024;
							sAfterDot = Val.ToString() + "G";
						}
                    }
                }
                else;
            else
            {
                double SmartVal = Val;
                if (SmartVal >= 1024)
                {
					SmartVal /= 1024;
					sAfterDot = SmartVal.ToString("f") + "K";
                    if (SmartVal >= 1024)
                    {
						SmartVal /= 1024;
						sAfterDot = SmartVal.ToString("f") + "M";
                        if (SmartVal >= 1024)
                        {
							SmartVal /= 1024;
							sAfterDot = SmartVal.ToString("f") + "G";
						}
                    }
                }
                else;
            }
            return (sAfterDot);
        }

        #region Making texts similar

        /// <summary>
        /// Adds carriage returns to the end of strings to level this two blocks of code.
        /// </summary>
        /// <param name="String1">First string block to add carriage returns.</param>
        /// <param name="String2">Second string block to add carriage returns.</param>
        public static void LevelBlocks(ref string String1, ref string String2)
        {
            if (String1 == null) 
                String1 = string.Empty;
            if (String2 == null) 
                String2 = string.Empty;

			// Both counts are numbers of "\n" characters, so these lines are counted by "\n" only.
			int nStrLen1 = TextWorker.StringsCount(ref String1);
			int nStrLen2 = TextWorker.StringsCount(ref String2);
            if (nStrLen1 > nStrLen2)
            {
                // Padding uses CarrierReturn ("\r\n"), which holds one "\n" each. After padding,
                // both blocks have the same "\n" count.
                AppendEmptyStrings(ref String2, nStrLen1 - nStrLen2);
                return;
            }
            if (nStrLen2 > nStrLen1)
                AppendEmptyStrings(ref String1, nStrLen2 - nStrLen1);
        }

        #endregion

        #region Dumping methods

        /// <summary>
        /// Performs binary to hexadecimal conversion and delimits converted texts in different lines.
        /// </summary>
        /// <param name="bytes">Binary data sorce.</param>
        /// <param name="sFirstPrefix">String to be appended at only the beginning of the file.</param>
        /// <param name="sDivisionPostfix">String to be appended between lines.</param>
        /// <param name="nOutWidthLimit">Widthlimit of all characters in line.</param>
        /// <param name="nFirstRawDifference">
        /// The difference between the size of main output block and first output line. 
        /// <para>Pass zero if line is similar in length to other lines.</para>
        /// <para>Pass negative value if first line is shorter than main lines.</para>
        /// <para>Pass positive value if first line is longer than main lines.</para>
        /// </param>
        /// <returns>Converted texts in different lines.</returns>
        public static string ConvertToHexLines(byte[] bytes, string sFirstPrefix, string sDivisionPostfix, int nOutWidthLimit, int nFirstRawDifference)
        {
            return (ConvertToHexLines(bytes, sFirstPrefix, sDivisionPostfix, nOutWidthLimit, nFirstRawDifference, 0));
        }

		/// <summary>
		/// Performs binary to hexadecimal conversion and delimits converted texts in different lines.
		/// </summary>
		/// <param name="bytes">Binary data sorce.</param>
		/// <param name="sFirstPrefix">String to be appended at only the beginning of the file.</param>
		/// <param name="sDivisionPostfix">String to be appended between lines.</param>
		/// <param name="nOutWidthLimit">Widthlimit of all characters in line.</param>
		/// <param name="nFirstRawDifference">
		/// The difference between the size of main output block and first output line. 
		/// <para>Pass zero if line is similar in length to other lines.</para>
		/// <para>Pass negative value if first line is shorter than main lines.</para>
		/// <para>Pass positive value if first line is longer than main lines.</para>
		/// </param>
		/// <param name="nRoundBase">
		/// Number of bits by which the count of bytes in a line is rounded down.
		/// <para><b>Note.</b> Negative values are the same as zero.</para>
		/// </param>
		/// <returns>Converted texts in different lines.</returns>
		public static string ConvertToHexLines(byte[] bytes, string sFirstPrefix, string sDivisionPostfix, int nOutWidthLimit, int nFirstRawDifference, int nRoundBase)
        {
            return (ConvertToHexLines(bytes, sFirstPrefix, sDivisionPostfix, nOutWidthLimit, nFirstRawDifference, nRoundBase, null));
        }

        /// <summary>
        /// Performs binary to hexadecimal conversion and delimits converted texts in different lines.
        /// </summary>
        /// <param name="bytes">Binary data sorce.</param>
        /// <param name="sFirstPrefix">String to be appended at only the beginning of the file.</param>
        /// <param name="sDivisionPostfix">String to be appended between lines.</param>
        /// <param name="nOutWidthLimit">Widthlimit of all characters in line.</param>
        /// <param name="nFirstRawDifference">
        /// The difference between the size of main output block and first output line. 
        /// <para>Pass zero if line is similar in length to other lines.</para>
        /// <para>Pass negative value if first line is shorter than main lines.</para>
        /// <para>Pass positive value if first line is longer than main lines.</para>
        /// </param>
        /// <param name="nRoundBase">
        /// Number of bits by which the count of bytes in a line is rounded down.
        /// <para><b>Note.</b> Negative values are the same as zero.</para>
        /// </param>
        /// <param name="sCarrierReturn">String to be used as line breaker. <code>Null</code> means 'Windows' carriage return (\r\n).</param>
        /// <returns>Converted texts in different lines.</returns>
        public static string ConvertToHexLines(byte[] bytes, string sFirstPrefix, string sDivisionPostfix, int nOutWidthLimit, int nFirstRawDifference, int nRoundBase, string sCarrierReturn)
        {
            if (sFirstPrefix == null) sFirstPrefix = string.Empty;
            if (sDivisionPostfix == null) sDivisionPostfix = string.Empty;
            if (sCarrierReturn == null) sCarrierReturn = CarrierReturn;

            int nCharsMinimumEstimate = 32;

            // This is prefix + postfix + nRoundBase: shifting left then right by nRoundBase keeps
            // the sum unless its high bits overflow.
            int nMinimumBase =
                (sFirstPrefix.Length + 
                sDivisionPostfix.Length +
                nRoundBase) << nRoundBase >> nRoundBase;

            // nRoundBase is clamped to zero only after its use here and above, so a negative value
            // still takes part in these two lines.
            if (nCharsMinimumEstimate < nMinimumBase) nCharsMinimumEstimate = nMinimumBase + nRoundBase;
            if (nRoundBase < 0) nRoundBase = 0;
            // The width never drops to 32 characters or fewer, or to the prefix+postfix floor, so
            // every line can hold at least some data.
            if (nOutWidthLimit <= nCharsMinimumEstimate) nOutWidthLimit = nCharsMinimumEstimate; // zero can't be used because string may not be empty
            
            string sEndLine = sDivisionPostfix + sCarrierReturn;

            int nOutCharsCount  = sFirstPrefix.Length;
            // Each byte becomes two hex digits, because Marshal.SizeOf(byte) is 1. This is only a
            // capacity estimate for the StringBuilder.
            nOutCharsCount      = nOutCharsCount + (2 * Marshal.SizeOf(typeof(byte)) * bytes.Length); // two hexadecimal digits per byte
            int nMultilinesWidthLimit  = nOutWidthLimit - sDivisionPostfix.Length; // don't allow to append on the end of line
            if (nMultilinesWidthLimit < nCharsMinimumEstimate) nMultilinesWidthLimit = nCharsMinimumEstimate;
            // nLineBytesCount is the number of bytes on each later line: half the usable width,
            // rounded down to a multiple of 2^nRoundBase. For example, a width of 100 with no
            // postfix and nRoundBase 3 gives 50, which becomes 48.
            int nLineBytesCount  = (nMultilinesWidthLimit/(2*Marshal.SizeOf(typeof(byte))));
            nLineBytesCount = (nLineBytesCount >> nRoundBase) << nRoundBase;
            // A width too narrow for one rounded block still gets one block a line.
            if (nLineBytesCount == 0) nLineBytesCount = 1 << nRoundBase;
            // The first line holds nFirstRawDifference bytes more or fewer than the later lines.
            // It is raised to at least the bytes that nCharsMinimumEstimate hex digits hold.
            int nFirstLineBytesCount  = nLineBytesCount + nFirstRawDifference;
            int nBytesMinimumEstimate = nCharsMinimumEstimate/(2*Marshal.SizeOf(typeof(byte)));
            if (nFirstLineBytesCount < nBytesMinimumEstimate) nFirstLineBytesCount = nBytesMinimumEstimate;
            // This is an estimate of one postfix per line break, never fewer than none when the
            // data is short.
            nOutCharsCount      = nOutCharsCount + (Math.Max(0, (bytes.Length - nFirstLineBytesCount)/nLineBytesCount + 1) * sDivisionPostfix.Length);
            StringBuilder sb = new StringBuilder(sFirstPrefix, nOutCharsCount);
            // BytesToHexString is given an inclusive last index, so the first chunk covers bytes 0
            // to nFirstLineBytesCount-1.
            int ct = nFirstLineBytesCount - 1;
            sb.Append(ConvertHelper.BytesToHexString(bytes, false, 0, ct));
            ct++;
            // Each later line starts with the postfix and the line break, so no line ends with a
            // trailing separator.
            while (ct < bytes.Length)
            {
                sb.Append(sEndLine);
                sb.Append(ConvertHelper.BytesToHexString(bytes, false, ct, ct + nLineBytesCount - 1));
                ct = ct + nLineBytesCount;
            }
            return (sb.ToString());
        }

        /// <summary>
        /// Perfroms conversion of texts stored into special sized limited formated tailored lines that cost longer, than previous string
        /// in the same stream.
        /// </summary>
        /// <param name="sText">Text for converting.</param>
        /// <param name="sbText">Where to save converted text.</param>
        /// <param name="asOldSubstrs">List of substings to be replaced inside.</param>
        /// <param name="asNewSubstrs">List of new substrings to change values in asOldStrs list at the same indexes.</param>
        /// <param name="sFirstPrefix">String to be appended at only the beginning of the file.</param>
        /// <param name="sDivisionPostfix">String to be appended between lines.</param>
        /// <param name="sLastPostfix">String to be appended at only the ending of the file.</param>
        /// <param name="nOutWidthLimit">Widthlimit of all characters in line.</param>
        /// <param name="multilinemode">Whether to save size of first processed line. Bit operation can be used.</param>
        /// <param name="nFirstRawDifference">
        /// The difference between the size of main output block and first output line. 
        /// <para>Pass zero if line is similar in length to other lines.</para>
        /// <para>Pass negative value if first line is shorter than main lines.</para>
        /// <para>Pass positive value if first line is longer than main lines.</para>
        /// </param>
        public static string ConvertTextToScriptLines(ref string sText, StringBuilder sbText, string[] asOldSubstrs, string[] asNewSubstrs, string sFirstPrefix, string sDivisionPostfix, string sLastPostfix, int nOutWidthLimit, MultilinesModes multilinemode, int nFirstRawDifference)
        {
            return (ConvertTextToScriptLines(ref sText, sbText, asOldSubstrs, asNewSubstrs, sFirstPrefix, sDivisionPostfix, sLastPostfix, nOutWidthLimit, multilinemode, nFirstRawDifference, null, null));
        }

        /// <summary>
        /// Perfroms conversion of texts stored into special sized limited formated tailored lines that cost longer, than previous string
        /// in the same stream.
        /// </summary>
        /// <param name="sText">Text for converting.</param>
        /// <param name="sbText">Where to save converted text.</param>
        /// <param name="asOldSubstrs">List of substrings to be replaced inside.</param>
        /// <param name="asNewSubstrs">List of new substrings to change values in asOldStrs list at the same indexes.</param>
        /// <param name="sFirstPrefix">String to be appended at only the beginning of the file.</param>
        /// <param name="sDivisionPostfix">String to be appended between lines.</param>
        /// <param name="sLastPostfix">String to be appended at only the ending of the file.</param>
        /// <param name="nOutWidthLimit">Widthlimit of all characters in line.</param>
        /// <param name="multilinemode">Whether to save size of first processed line. Bit operation can be used.</param>
        /// <param name="nFirstRawDifference">
        /// The difference between the size of main output block and first output line. 
        /// <para>Pass zero if line is similar in length to other lines.</para>
        /// <para>Pass negative value if first line is shorter than main lines.</para>
        /// <para>Pass positive value if first line is longer than main lines.</para>
        /// </param>
        /// <param name="sCarrierReturn">String to be used as line breaker. <code>Null</code> means 'Windows' carriage return (\r\n).</param>
        /// <param name="sLineEnd">String that characterizes ending of each text line. Null means 'Unix' line  end (\n).</param>
        public static string ConvertTextToScriptLines(ref string sText, StringBuilder sbText, string[] asOldSubstrs, string[] asNewSubstrs, string sFirstPrefix, string sDivisionPostfix, string sLastPostfix, int nOutWidthLimit, MultilinesModes multilinemode, int nFirstRawDifference, string sCarrierReturn, string sLineEnd)
        {
            if (sLineEnd == null) sLineEnd = DetectLineEnd;

            StringBuilder sb = null;
            if (sbText == null) sb = new StringBuilder(DefaultScriptStringLength);
            else sb = sbText;
            // The prefix is written once here, and the inner calls are given a null prefix so that
            // it is not repeated on each line.
            if (sFirstPrefix != string.Empty) sb.Append(sFirstPrefix);
            int nCurrentStrLen = sText.Length;
            if (nCurrentStrLen > 0)
            {
                int nStartPos = 0;
                // The IndexOf count is Length-1-start, so the last character is never searched. A
                // separator that ends the text does not count as a line break there, and it stays
                // in the final segment.
                int nEndStrPos = sText.IndexOf(sLineEnd, nStartPos, nCurrentStrLen - 1 - nStartPos);
                bool bFirstLine = true;
                while (nEndStrPos >= 0)
                {
                    // Each segment keeps its own sLineEnd at its end. Only the first segment gets
                    // nFirstRawDifference. The later ones get 0, no difference.
                    ConvertToScriptLines(ref sText, sb, nStartPos, nEndStrPos + sLineEnd.Length-1 - nStartPos + 1, asOldSubstrs, asNewSubstrs, null, sDivisionPostfix, null, nOutWidthLimit, multilinemode, bFirstLine ? nFirstRawDifference : 0, sCarrierReturn);
                    bFirstLine = false;
                    nStartPos = nEndStrPos+ sLineEnd.Length;
                    nEndStrPos = sText.IndexOf(sLineEnd, nStartPos, nCurrentStrLen-1 - nStartPos);
                }
                ConvertToScriptLines(ref sText, sb, nStartPos, nCurrentStrLen-1 - nStartPos + 1, asOldSubstrs, asNewSubstrs, null, sDivisionPostfix, null, nOutWidthLimit, multilinemode, bFirstLine ? nFirstRawDifference : 0, sCarrierReturn);
            }
            if (sLastPostfix != string.Empty) sb.Append(sLastPostfix); 

            // When the caller passes its own builder, the output only goes there and the method
            // returns null.
            if (sbText != null)
                return (null);
            
            return (sb.ToString());
        }

        /// <summary>
        /// Perfroms conversion of texts stored into special sized limited formated tailored lines that cost longer, than previous string
        /// in the same stream.
        /// </summary>
        /// <param name="sText">Text for converting.</param>
        /// <param name="sbText">Where to save converted text.</param>
        /// <param name="nStartPos">Start position for processing subtring.</param>
        /// <param name="nProcessLength">Whole length wich will be processed starting with "nStartPos" position.</param>
        /// <param name="asOldSubstrs">List of substrings to be replaced inside.</param>
        /// <param name="asNewSubstrs">List of new substrings to change values in asOldStrs list at the same indexes.</param>
        /// <param name="sFirstPrefix">String to be appended at only the beginning of the file.</param>
        /// <param name="sDivisionPostfix">String to be appended between lines.</param>
        /// <param name="sLastPostfix">String to be appended at only the ending of the file.</param>
        /// <param name="nOutWidthLimit">Widthlimit of all characters in line.</param>
        /// <param name="multilinemode">Whether to save size of first processed line. Bit operation can be used.</param>
        /// <param name="nFirstRawDifference">
        /// The difference between the size of main output block and first output line. 
        /// <para>Pass zero if line is similar in length to other lines.</para>
        /// <para>Pass negative value if first line is shorter than main lines.</para>
        /// <para>Pass positive value if first line is longer than main lines.</para>
        /// </param>
        /// <param name="sCarrierReturn">String to be used as line breaker. <code>Null</code> means 'Windows' carriage return (\r\n).</param>
        /// <returns>Converted text into several lines.</returns>
        public static string ConvertToScriptLines(ref string sText, StringBuilder sbText, int nStartPos, int nProcessLength, string[] asOldSubstrs, string[] asNewSubstrs, string sFirstPrefix, string sDivisionPostfix, string sLastPostfix, int nOutWidthLimit, MultilinesModes multilinemode, int nFirstRawDifference, string sCarrierReturn)
        {
            return (ConvertToScriptLines(sText.Substring(nStartPos, nProcessLength), sbText, asOldSubstrs, asNewSubstrs, sFirstPrefix, sDivisionPostfix, sLastPostfix, nOutWidthLimit, multilinemode, nFirstRawDifference, sCarrierReturn));
        }

        /// <summary>
        /// Perfroms conversion of texts stored into special sized limited formated tailored lines that cost longer, than previous string
        /// in the same stream.
        /// </summary>
        /// <param name="sText">Text for converting.</param>
        /// <param name="asOldSubstrs">List of substrings to be replaced inside.</param>
        /// <param name="asNewSubstrs">List of new substrings to change values in asOldStrs list at the same indexes.</param>
        /// <param name="sFirstPrefix">String to be appended at only the beginning of the file.</param>
        /// <param name="sDivisionPostfix">String to be appended between lines.</param>
        /// <param name="sLastPostfix">String to be appended at only the ending of the file.</param>
        /// <param name="nOutWidthLimit">Widthlimit of all characters in line.</param>
        /// <param name="multilinemode">Whether to save size of first processed line. Bit operation can be used.</param>
        /// <param name="nFirstRawDifference">
        /// The difference between the size of main output block and first output line. 
        /// <para>Pass zero if line is similar in length to other lines.</para>
        /// <para>Pass negative value if first line is shorter than main lines.</para>
        /// <para>Pass positive value if first line is longer than main lines.</para>
        /// </param>
        public static string ConvertToScriptLines(string sText, string[] asOldSubstrs, string[] asNewSubstrs, string sFirstPrefix, string sDivisionPostfix, string sLastPostfix, int nOutWidthLimit, MultilinesModes multilinemode, int nFirstRawDifference)
        {
            return (ConvertToScriptLines(sText, null, asOldSubstrs, asNewSubstrs, sFirstPrefix, sDivisionPostfix, sLastPostfix, nOutWidthLimit, multilinemode, nFirstRawDifference, null));
        }

		/// <summary>
		/// Perfroms conversion of texts stored into special sized limited formated tailored lines that cost longer, than previous string
		/// in the same stream.
		/// </summary>
		/// <param name="sText">Text for converting.</param>
		/// <param name="asOldSubstrs">List of substrings to be replaced inside.</param>
		/// <param name="asNewSubstrs">List of new substrings to change values in asOldStrs list at the same indexes.</param>
		/// <param name="sFirstPrefix">String to be appended at only the beginning of the file.</param>
		/// <param name="sDivisionPostfix">String to be appended between lines.</param>
		/// <param name="sLastPostfix">String to be appended at only the ending of the file.</param>
		/// <param name="nOutWidthLimit">Widthlimit of all characters in line.</param>
		/// <param name="multilinemode">Whether to save size of first processed line. Bit operation can be used.</param>
		/// <param name="nFirstRawDifference">
		/// The difference between the size of main output block and first output line. 
		/// <para>Pass zero if line is similar in length to other lines.</para>
		/// <para>Pass negative value if first line is shorter than main lines.</para>
		/// <para>Pass positive value if first line is longer than main lines.</para>
		/// </param>
		/// <param name="sCarrierReturn">String to be used as line breaker. <code>Null</code> means 'Windows' carriage return (\r\n).</param>
		public static string ConvertToScriptLines(string sText, string[] asOldSubstrs, string[] asNewSubstrs, string sFirstPrefix, string sDivisionPostfix, string sLastPostfix, int nOutWidthLimit, MultilinesModes multilinemode, int nFirstRawDifference, string sCarrierReturn)
		{
			return (ConvertToScriptLines(sText, null, asOldSubstrs, asNewSubstrs, sFirstPrefix, sDivisionPostfix, sLastPostfix, nOutWidthLimit, multilinemode, nFirstRawDifference, sCarrierReturn));
		}

		/// <summary>
		/// Perfroms conversion of texts stored into special sized limited formated tailored lines that cost longer, than previous string
		/// in the same stream.
		/// </summary>
		/// <param name="sText">Text for converting.</param>
		/// <param name="sbText">Where to save converted text.</param>
		/// <param name="asOldSubstrs">List of substrings to be replaced inside.</param>
		/// <param name="asNewSubstrs">List of new substrings to change values in asOldStrs list at the same indexes.</param>
		/// <param name="sFirstPrefix">String to be appended at only the beginning of the file.</param>
		/// <param name="sDivisionPostfix">String to be appended between lines.</param>
		/// <param name="sLastPostfix">String to be appended at only the ending of the file.</param>
		/// <param name="nOutWidthLimit">Widthlimit of all characters in line.</param>
		/// <param name="multilinemode">Whether to save size of first processed line. Bit operation can be used.</param>
		/// <param name="nFirstRawDifference">
		/// The difference between the size of main output block and first output line. 
		/// <para>Pass zero if line is similar in length to other lines.</para>
		/// <para>Pass negative value if first line is shorter than main lines.</para>
		/// <para>Pass positive value if first line is longer than main lines.</para>
		/// </param>
		public static string ConvertToScriptLines(string sText, StringBuilder sbText, string[] asOldSubstrs, string[] asNewSubstrs, string sFirstPrefix, string sDivisionPostfix, string sLastPostfix, int nOutWidthLimit, MultilinesModes multilinemode, int nFirstRawDifference)
        {
            return (ConvertToScriptLines(sText, sbText, asOldSubstrs, asNewSubstrs, sFirstPrefix, sDivisionPostfix, sLastPostfix, nOutWidthLimit, multilinemode, nFirstRawDifference, null));
        }

        /// <summary>
        /// Perfroms conversion of texts stored into special sized limited formated tailored lines that cost longer, than previous string
        /// in the same stream.
        /// </summary>
        /// <param name="sText">Text for converting.</param>
        /// <param name="sbText">Where to save converted text.</param>
        /// <param name="asOldSubstrs">List of substrings to be replaced inside.</param>
        /// <param name="asNewSubstrs">List of new substrings to change values in asOldStrs list at the same indexes.</param>
        /// <param name="sFirstPrefix">String to be appended at only the beginning of the file.</param>
        /// <param name="sDivisionPostfix">String to be appended between lines.</param>
        /// <param name="sLastPostfix">String to be appended at only the ending of the file.</param>
        /// <param name="nOutWidthLimit">Widthlimit of all characters in line.</param>
        /// <param name="multilinemode">Whether to save size of first processed line. Bit operation can be used.</param>
        /// <param name="nFirstRawDifference">
        /// The difference between the size of main output block and first output line. 
        /// <para>Pass zero if line is similar in length to other lines.</para>
        /// <para>Pass negative value if first line is shorter than main lines.</para>
        /// <para>Pass positive value if first line is longer than main lines.</para>
        /// </param>
        /// <param name="sCarrierReturn">String to be used as line breaker. <code>Null</code> means 'Windows' carriage return (\r\n).</param>
        public static string ConvertToScriptLines(string sText, StringBuilder sbText, string[] asOldSubstrs, string[] asNewSubstrs, string sFirstPrefix, string sDivisionPostfix, string sLastPostfix, int nOutWidthLimit, MultilinesModes multilinemode, int nFirstRawDifference, string sCarrierReturn)
        {
            if (sFirstPrefix == null) sFirstPrefix = string.Empty;
            if (sDivisionPostfix == null) sDivisionPostfix = string.Empty;
            if (sLastPostfix == null) sLastPostfix = string.Empty;
            if (sCarrierReturn == null) sCarrierReturn = CarrierReturn;
            

			int nCharsMinimumEstimate = 32; // at list 32 characters must fit in line
            int nMinimumBase = sFirstPrefix.Length + sDivisionPostfix.Length;
            // The floor grows when prefix plus postfix is longer than 32, so some text is still
            // left on a line.
            if (nCharsMinimumEstimate < nMinimumBase) nCharsMinimumEstimate = nMinimumBase + 1;
            if (nOutWidthLimit <= nCharsMinimumEstimate) nOutWidthLimit = nCharsMinimumEstimate; // zero can't be used because string may not be empty
            string sEndLine = sDivisionPostfix + sCarrierReturn;

            // Predefining count of characters, that represent body of text
            int nOutCharsCount = sFirstPrefix.Length;

            // Making texts similar
			int ctr = int.MinValue;
            // The replacements are applied one after another on the whole text, so a later pair
            // can rewrite what an earlier pair produced. asNewSubstrs must be at least as long as
            // asOldSubstrs.
            for (ctr = 0; ctr < asOldSubstrs.Length; ctr++)
                sText = sText.Replace(asOldSubstrs[ctr], asNewSubstrs[ctr]);
            nOutCharsCount = nOutCharsCount + sText.Length + DefaultScriptStringLength;

            int nMultilinesWidthLimit  = nOutWidthLimit - sDivisionPostfix.Length; // don't allow to append on the end of line
            if (nMultilinesWidthLimit < nCharsMinimumEstimate) nMultilinesWidthLimit = nCharsMinimumEstimate;
            int nFirstLineWidthLimit;
            
            // Calculating desired size of first line
            if ((multilinemode & MultilinesModes.ShiftFirstLine) != 0)
                nFirstLineWidthLimit = nMultilinesWidthLimit + nFirstRawDifference;
            else if (((multilinemode & MultilinesModes.SetFirstLineLength) != 0) && (nFirstRawDifference > 0))
                nFirstLineWidthLimit = nFirstRawDifference;
            else
                nFirstLineWidthLimit = nMultilinesWidthLimit;
            if (nFirstLineWidthLimit < nCharsMinimumEstimate) nFirstLineWidthLimit = nCharsMinimumEstimate;

            // Predefining characters needed for sustaining text lines
            StringBuilder sb = null;
            if (sbText != null)
                sb = sbText;
            else
            {
                    // This only estimates capacity. When the text is shorter than the first line,
                    // the line count can come out as 0 or 1, which is still a valid capacity.
                    nOutCharsCount = nOutCharsCount + (((sText.Length - nFirstLineWidthLimit)/nMultilinesWidthLimit + 1) * sDivisionPostfix.Length);
                    nOutCharsCount = nOutCharsCount + sLastPostfix.Length;
                sb = new StringBuilder(nOutCharsCount);
            }

            // Constructing texts:
            //  (a) First text lingpiece: first prefix and first small sized line
            if (sFirstPrefix != string.Empty) sb.Append(sFirstPrefix);
            // Lines are cut by GetScriptLineWithLength, so no replacement text from asNewSubstrs
            // is split across two lines.
            string sLine = GetScriptLineWithLength(ref sText, 0, nFirstLineWidthLimit, asNewSubstrs);
            ctr = sLine.Length;
            sb.Append(sLine);

            //  (b) Middle of text composing: line prefix, text line with special length and line end
            while (ctr < sText.Length)
            {
                sb.Append(sEndLine);
                sLine = GetScriptLineWithLength(ref sText, ctr, nMultilinesWidthLimit, asNewSubstrs);
                ctr = ctr + (sLine.Length);
                sb.Append(sLine);
            }

            //  (c) End of text: last postfix
            if (sLastPostfix != string.Empty) sb.Append(sLastPostfix); 

            if (sbText != null)
                return (null);
            
            return (sb.ToString());
        }

        /// <summary>
        /// Replaces all chars characters by other if found them.
        /// </summary>
        /// <param name="sToProcess">String where to search.</param>
        /// <param name="acToReplace">Characters to find.</param>
        /// <param name="acReplaceBy">Character by with to replace.</param>
        /// <returns>Returns string with replaced characters.</returns>
        public static string ReplaceChars(string sToProcess, char[] acToReplace, char[] acReplaceBy)
        {
            if (string.IsNullOrEmpty(sToProcess))
                return (sToProcess);

            StringBuilder sb = new StringBuilder(sToProcess);
            char chActual = ' ';
            for (int ct = 0; ct < acToReplace.Length; ct++)
            {
                // When acReplaceBy is shorter than acToReplace, the extra characters get the last
                // replacement, or ' ' if acReplaceBy is empty.
                if (ct < acReplaceBy.Length)
                    chActual = acReplaceBy[ct];

                sb = sb.Replace(acToReplace[ct], chActual);
            }

            return (sb.ToString());
        }
        #endregion

        #region Calculation methods

        public static string ReplaceSubtrings(string sText, StringBuilder sbText, string[] asOldSubstrs, string[] asNewSubstrs)
        {
            // With int.MaxValue as the width and empty prefixes, all the text goes on one line,
            // and only the replacements take effect.
            return (ConvertToScriptLines(sText, sbText, asOldSubstrs, asNewSubstrs, null, null, null, int.MaxValue, MultilinesModes.None, 0));
        }

        /// <summary>
        /// Detects number of '\n' substrings.
        /// </summary>
        /// <param name="StringBlock">Text where to find substrings.</param>
        /// <returns>Number of '\n' substrings.</returns>
        private static int StringsCount(ref string StringBlock)
        {
            if ((StringBlock == null) || (StringBlock.Length == 0)) return (0);
			// This counts only "\n". A lone "\r" does not start a new line here.
			return (Regex.Matches(StringBlock, "\n", RegexOptions.None).Count);
        }

        /// <summary>
        /// Appends set carriage returns to the string.
        /// </summary>
        /// <param name="StringBlock">First string block to add carriage returns.</param>
        /// <param name="nCount">Quantity of strings that must be added.</param>
        private static void AppendEmptyStrings(ref string StringBlock, int nCount)
        {
            if (StringBlock == null) return;
            for (int ct = 0; ct < nCount; ct++)
                StringBlock = StringBlock + CarrierReturn;
        }

        /// <summary>
        /// Finds substrings for replacing in curent subtext and cuts it.
        /// </summary>
        /// <param name="sText">All text where process will be executed.</param>
        /// <param name="nStartPos">Independent index for strt of subtext search.</param> 
        /// <param name="nSubstrLength">characters of substring, where replacing will be executed.</param>
        /// <param name="asSubstrsToSearch">List of all substrings to be searched.</param>
        /// <returns>Curent replacement string.</returns>
        private static string GetScriptLineWithLength(ref string sText, int nStartPos, int nSubstrLength, string[] asSubstrsToSearch)
        {
            // Find most preffered substring based on nSubstrLength length value
            int nSubstrEndAbsolute = nStartPos + nSubstrLength - 1;
            if (nSubstrEndAbsolute > sText.Length - 1) nSubstrEndAbsolute = sText.Length - 1;
            int nXEnd = int.MaxValue;
            int nHitCursor = int.MaxValue;
            int nMinimumCut = nSubstrEndAbsolute - nStartPos + 1;
            int nMinimumLength = int.MaxValue;
            foreach (string sSubstrToSearch in asSubstrsToSearch)
            {
                // An empty text can't be split, so it is skipped.
                if (sSubstrToSearch.Length == 0) continue;
                // The search reaches up to Length-1 characters past the window, so an occurrence
                // that starts inside the window and runs over its end is found.
                nXEnd = nSubstrEndAbsolute + sSubstrToSearch.Length - 1;
                if (nXEnd > sText.Length - 1) nXEnd = sText.Length - 1;
                nHitCursor = nStartPos - (sSubstrToSearch.Length);
                // This skips occurrences that lie wholly inside the window. The loop stops at the
                // first one that crosses the window end, or at none.
                do
                {
                    nHitCursor = nHitCursor + (sSubstrToSearch.Length);
                    nHitCursor = sText.IndexOf(sSubstrToSearch, nHitCursor, nXEnd - nHitCursor + 1);
                }
                while ((nHitCursor >= 0) && (nHitCursor < nSubstrEndAbsolute - (sSubstrToSearch.Length - 1) ));
                if (
                    (nHitCursor >= 0)
                    && (nHitCursor + sSubstrToSearch.Length-1 > nSubstrEndAbsolute)
                    )
                {
                    // An occurrence that crosses the end and starts at the window start is taken
                    // whole, even when it is longer than the limit, because cutting before it
                    // would give an empty line.
                    if (nHitCursor == nStartPos)
                    {
                        nMinimumLength = sSubstrToSearch.Length;
                        nSubstrEndAbsolute = nStartPos + sSubstrToSearch.Length - 1;
                        break;
                    }
                    else
                        nMinimumCut = nHitCursor - nStartPos;
                }
                else
                    nMinimumCut = nSubstrLength;
                // Across all search strings, the shortest cut is kept.
                if (nMinimumLength >= nMinimumCut)
                    nMinimumLength = nMinimumCut;
            }

            // Remove the substring that must be replaced
            // The length never goes past the window end, so a full-length line is returned when no
            // cut is needed.
            string sLine = sText.Substring(nStartPos, 
                nMinimumLength <= nSubstrEndAbsolute - nStartPos + 1 ?
                    nMinimumLength
                    : nSubstrEndAbsolute - nStartPos + 1
                );

            return (sLine);
        }
        #endregion
    }

    /// <summary>
    /// Provides base tool for binary comparison of Text.
    /// So, case sensitivity, trailing spaces etc. are relevant.
    /// </summary>
    public abstract class TextsComparerByItems
    {
        #region Fields
        protected TextAdaptor m_txtadaptorFirst = new TextAdaptor();
        protected TextAdaptor m_txtadaptorSecond = new TextAdaptor();
        protected Hashtable m_htblDictionary;
        #endregion

        #region Constructors
        protected TextsComparerByItems()
        {
        }
        #endregion

        #region Public methods
        public int Compare(out int[] anLCSFirst, out int[] anLCSSecond)
        {
            anLCSFirst = null;
            anLCSSecond = null;
            // Items are compared as 4-byte IDs, so both ID arrays must have been built against the
            // same dictionary.
            return (StrCompareByWagner.Compare(ref m_txtadaptorFirst.m_abyteID, ref m_txtadaptorSecond.m_abyteID, TypeHelper.TypeSizeof.Int32Size, out anLCSFirst, out anLCSSecond));
        }

        public int LengthFirst
        {
            get
            {
                return (m_txtadaptorFirst.m_anStart.Length);
            }
        }
        
        public int LengthSecond
        {
            get
            {
                return (m_txtadaptorSecond.m_anStart.Length);
            }
        }

        public int GetItemFirst(int nPos, ref int nTextPos, ref int nLength)
        {
            nLength = m_txtadaptorFirst.m_anLength[nPos];

            return (GetItemFirst(nPos, ref nTextPos));
        }

        public int GetItemFirst(int nPos, ref int nTextPos)
        {
            nTextPos = m_txtadaptorFirst.m_anStart[nPos];

            return (GetItemFirst(nPos));
        }

        public int GetItemFirst(int nPos)
        {
            // nPos is an item index; its ID starts at byte nPos * 4.
            return (ConvertHelper.ByteArrayToInt32(ref m_txtadaptorFirst.m_abyteID, nPos * TypeHelper.TypeSizeof.Int32Size));
        }
        
        public int GetItemSecond(int nPos, ref int nTextPos, ref int nLength)
        {
            nLength = m_txtadaptorSecond.m_anLength[nPos];
            return (GetItemSecond(nPos, ref nTextPos));
        }

        public int GetItemSecond(int nPos, ref int nTextPos)
        {
            nTextPos = m_txtadaptorSecond.m_anStart[nPos];
            return (GetItemSecond(nPos));
        }

        public int GetItemSecond(int nPos)
        {
            return (ConvertHelper.ByteArrayToInt32(ref m_txtadaptorSecond.m_abyteID, nPos * TypeHelper.TypeSizeof.Int32Size));
        }

        public bool SearchItemPrepareFirst(string sSearch)
        {
            return (SearchItemPrepare(m_txtadaptorFirst, sSearch));
        }

        public bool SearchItemPrepareSecond(string sSearch)
        {
            return (SearchItemPrepare(m_txtadaptorSecond, sSearch));
        }

        public int SearchItemNextFirst(out int nTextPos, out int nLength)
        {
            return (SearchItemNext(m_txtadaptorFirst, out nTextPos, out nLength));
        }

        public int SearchItemNextSecond(out int nTextPos, out int nLength)
        {
            return (SearchItemNext(m_txtadaptorSecond, out nTextPos, out nLength));
        }
        #endregion

        #region Private methods
        private bool SearchItemPrepare(TextAdaptor txtadaptor, string sSearch)
        {
            // An unknown item sets the markers to int.MinValue and int.MaxValue, so that
            // SearchItemNext returns int.MinValue at once.
            object objValue = m_htblDictionary[sSearch];
            if (objValue == null)
            {
                txtadaptor.m_nSearchID = int.MinValue;
                txtadaptor.m_nSearchPos = int.MaxValue;
                return (false);
            }

            txtadaptor.m_nSearchID = (int)objValue;
            txtadaptor.m_nSearchPos = 0;
            return (true);
        }

        private int SearchItemNext(TextAdaptor txtadaptor, out int nTextPos, out int nLength)
        {
            nTextPos = int.MaxValue;
            nLength = int.MinValue;
            int nResult = int.MinValue;

            if ((txtadaptor.m_nSearchID == int.MinValue)
                || (txtadaptor.m_nSearchPos == int.MaxValue))
                return (nResult);

            byte[] abyteID = new byte[TypeHelper.TypeSizeof.Int32Size];
            ConvertHelper.Int32ToByteArray(txtadaptor.m_nSearchID, ref abyteID, 0);
            // This is a linear scan over 4-byte ID slots, starting from the position after the
            // previous hit.
            while ((txtadaptor.m_nSearchPos * TypeHelper.TypeSizeof.Int32Size < txtadaptor.m_abyteID.Length)
                    && !CompareHelper.CompareByteArrays(ref abyteID, ref txtadaptor.m_abyteID, TypeHelper.TypeSizeof.Int32Size, 0, txtadaptor.m_nSearchPos * TypeHelper.TypeSizeof.Int32Size)
                )
                txtadaptor.m_nSearchPos++;
            if (txtadaptor.m_nSearchPos * TypeHelper.TypeSizeof.Int32Size >= txtadaptor.m_abyteID.Length)
                return (nResult);

            nTextPos = txtadaptor.m_anStart[txtadaptor.m_nSearchPos];
            nLength = txtadaptor.m_anLength[txtadaptor.m_nSearchPos];
            nResult = txtadaptor.m_nSearchID;

            // The position moves past the hit, so the next call returns the next occurrence.
            txtadaptor.m_nSearchPos++;
            return (nResult);
        }
        #endregion

        protected class TextAdaptor
        {
            #region Property fields
            public byte[] m_abyteID;
            public int[] m_anStart;
            public int[] m_anLength;
            #endregion

            #region Searching fields
            /// <summary>
            /// These starting values mean no search has been prepared yet.
            /// </summary>
            public int m_nSearchPos = int.MaxValue;
            public int m_nSearchID = int.MinValue;
            #endregion
        }
    }

    /// <summary>
    /// Provides comparison of Text by words.
    /// So, delimiters between words are ignored.
    /// </summary>
    public class TextsComparerByWords : TextsComparerByItems
    {
        #region Fields
        /// <summary>
        /// Common characters that may delimit words, each escaped for a regular expression.
        /// </summary>
        private char[] m_achDelimiters = { '\\', '\0', '\\', '\a', '\\', '\b', '\\', '\t', '\\', '\n', '\\', '\v', '\\', '\f', '\\', '\r', '\\', ' ', '\\', '\xA0', '\\', '\x85', '\\', '\x2028', '\\', '\x2029', '\\', '\x3000', '\\', 's' };
        /// <summary>
        /// String that consist from characters from m_achDelimiters.
        /// </summary>
        private string m_sDelimitersByDefault = string.Empty;
        #endregion

        #region Constructors
        public TextsComparerByWords(ref string sFirst, ref string sSecond)
        {
            m_sDelimitersByDefault = new string(m_achDelimiters);

            RefreshDictionary(ref sFirst, ref sSecond);
        }
        #endregion

        #region Public methods
        public void RefreshDictionary(ref string sFirst, ref string sSecond)
        {
            // A null text keeps that side's earlier arrays.
            if (sFirst != null)
                RefreshDictionary(ref sFirst, m_txtadaptorFirst);
            if (sSecond != null)
                RefreshDictionary(ref sSecond, m_txtadaptorSecond);
        }

        public int Compare(ref string sFirst, ref String sSecond, bool bRefreshDictionary, out int[] anLCSFirst, out int[] anLCSSecond)
        {
            if (bRefreshDictionary)
                RefreshDictionary(ref sFirst, ref sSecond);

            return (Compare(out anLCSFirst, out anLCSSecond));
        }
        #endregion

        #region Private methods
        private void RefreshDictionary(ref string sText, TextAdaptor txtadaptor)
        {
            // Decompose string into array
            string sRegex = @"[^" + m_sDelimitersByDefault + @"]+";
            Regex reWords = new Regex(sRegex, RegexOptions.None);
            MatchCollection mcWords = reWords.Matches(sText);

            // The dictionary is created once and shared by both texts. Refreshing one text adds to
            // it and never clears it, so IDs stay consistent between the texts.
            if (m_htblDictionary == null) m_htblDictionary = new Hashtable(mcWords.Count * 2);
            // New IDs continue from the current count, so they are dense and start at 0.
            int ctDictionary = m_htblDictionary.Count - 1;
            int ctSubarray = -1;

            txtadaptor.m_abyteID = new byte[mcWords.Count * TypeHelper.TypeSizeof.Int32Size];
            txtadaptor.m_anStart = new int[mcWords.Count];
            txtadaptor.m_anLength = new int[mcWords.Count];
            int nInt32ID;
            object objItem;
            foreach (Match m in mcWords)
            {
                objItem = m_htblDictionary[m.Value];
                if (objItem == null)
                {
                    // The prefix increment gives the new word the next free ID.
                    m_htblDictionary.Add(m.Value, ++ctDictionary);
                    nInt32ID = ctDictionary;
                }
                else
                    nInt32ID = (int)objItem;

                // ID k is written at byte offset k*4 for each word, while the start and length
                // arrays are indexed by word.
                ConvertHelper.Int32ToByteArray(nInt32ID, ref txtadaptor.m_abyteID, ++ctSubarray * TypeHelper.TypeSizeof.Int32Size);

                txtadaptor.m_anStart[ctSubarray] = m.Index;
                txtadaptor.m_anLength[ctSubarray] = m.Length;
            }
        }
        #endregion
    }
}
