/*
 * Computes an edit distance between two sequences of fixed-size items, using insert, delete and
 * substitute at cost 1. Items can come from byte arrays, strings or seekable streams. Each variant
 * fills a (d+1) by (e+1) matrix of distances between prefixes, then walks back from the last cell
 * to collect the zero-based index pairs of matching items in ascending order. The result is the
 * distance in the last cell. The private CompareItems overloads decide whether item i of the first
 * input equals item j of the second, with both numbered from 1.
 */
using System;
using System.IO;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
    public class StrCompareByWagner
    {
        public static int Compare(ref byte[] abyteFirst, ref byte[] abyteSecond, int nItemSize
                            ,int nStartFirst, int nEndFirst
                            ,int nStartSecond, int nEndSecond
                            ,out int[] anLCSFirst, out int[] anLCSSecond)
        {
            anLCSFirst = null;
            anLCSSecond = null;
            return -1;
        }

        /// <summary>
        /// Each item is nItemSize consecutive bytes, and trailing bytes that do not fill an item
        /// are ignored: 10 bytes with size 4 give 2 items. A size of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public static int Compare(ref byte[] abyteFirst, ref byte[] abyteSecond, int nItemSize
                            , out int[] anLCSFirst, out int[] anLCSSecond)
        {
            anLCSFirst = null;
            anLCSSecond = null;

            // 初始化d,e
            int d = abyteFirst.Length / nItemSize;
            int e = abyteSecond.Length / nItemSize;

            // If either input has no whole item, nothing matches and the distance is the length of
            // the other input.
            if (d <= 0 || e <= 0)
            {
                anLCSFirst = new int[0];
                anLCSSecond = new int[0];
                return d + e;
            }

            // 初始化m0,j0,i0列
            // 初始化数组m
            int[,] m = new int[d+1,e+1];
            // First column and first row: turning i items into none costs i deletions, and
            // building j items from none costs j insertions.
            int i=0;
            for (; i <= d ; ++i)
            {
                m[i,0] = i;
            }
            // 初始化数组m
            int j = 1;
            for (; j <= e; ++j)
            {
                m[0, j] = j;
            }

            // 求LCS的长度

            // 穷举每一种情况
            i = 1;
            int lDiagonalPre;
            int lUpPre;
            int lLeftPre;
            for (; i <= d; ++i)
            {
                j = 1;
                for (; j <= e; ++j)
                {
                    // 取出某个位置的三个前继
                    if (CompareItems(ref abyteFirst, ref abyteSecond, nItemSize, i, j))
                    {
                        // The diagonal step is free when the two items are equal and costs one
                        // substitution otherwise.
                        lDiagonalPre = m[i - 1, j - 1];
                    }
                    else
                    {
                        lDiagonalPre = m[i - 1, j - 1] + 1;
                    }
                    // Up means deleting item i of the first input and left means inserting item j
                    // of the second; each costs 1.
                    lUpPre = m[i - 1, j] + 1;
                    lLeftPre = m[i, j - 1] + 1;
                    // 产生新的乘积矩阵的某个元素
                    if (lDiagonalPre <= lLeftPre)
                    {
                        if (lDiagonalPre <= lUpPre)
                        {
                            // The nested tests store the smallest of the three candidates; which
                            // branch wins a tie does not change the value. Example with item size
                            // 1, ab against ac: m[1,1]=0, m[1,2]=1, m[2,1]=1, m[2,2]=min(0+1, 1+1,
                            // 1+1)=1.
                            m[i, j] = lDiagonalPre;
                        }
                        else if (lUpPre <= lLeftPre)
                        {
                            m[i, j] = lUpPre;
                        }
                        else
                        {
                            m[i, j] = lLeftPre;
                        }
                    }
                    else if (lLeftPre <= lUpPre)
                    {
                        m[i, j] = lLeftPre;
                    }
                    else
                    {
                        m[i, j] = lUpPre;
                    }
                }
            }

            // 反向产生LCS
            int lLength;
            // Every recorded pair lowers both i and j, so at most min(d,e) pairs exist. Pairs are
            // written from the end of these buffers backwards so that they come out in ascending
            // order.
            int lShortestLength = (d <= e) ? d : e;
            int[] lDiffPostFirst = new int[lShortestLength];
            int[] lDiffPostSecond = new int[lShortestLength];
            i = d;
            j = e;
            // The walk stops once either index reaches 0 or both are at most 1; the cell (1,1) is
            // handled after the loop.
            while ((i>1 && j>0) || (j>1 && i>0))
            {
                lLength = m[i, j];
                lDiagonalPre = m[i - 1, j - 1];
                lUpPre = m[i - 1, j];
                lLeftPre = m[i, j - 1];
                // 判断是哪个方向的前继，并产生一个LCS
                if (lUpPre < lLength) --i;
                else if (lLeftPre < lLength) --j;
                else 
                {
                    // Reaching this test with the diagonal equal to the current value means the
                    // items matched, because for differing items the up or left neighbour would
                    // have been smaller and taken earlier. The pair is stored as zero-based
                    // indexes.
                    if (lDiagonalPre == lLength)
                    {
                        lDiffPostFirst[--lShortestLength] = i - 1;
                        lDiffPostSecond[lShortestLength] = j - 1;
                    }
                    --i; --j;
                }
            }
            // Finishes the walk at the first items. For ab against ac the loop steps from (2,2) to
            // (1,1) without recording, and this check records the pair 0,0.
            if (1 == i && 1 == j && m[i - 1, j - 1] == m[i, j])
            {
                lDiffPostFirst[--lShortestLength] = i - 1;
                lDiffPostSecond[lShortestLength] = j - 1;
            }

            // 提取方向后继的数组部分
            anLCSFirst = new int[lDiffPostFirst.Length - lShortestLength];
            anLCSSecond = new int[anLCSFirst.Length];
            Array.Copy(lDiffPostFirst, lShortestLength, anLCSFirst, 0, anLCSFirst.Length);
            Array.Copy(lDiffPostSecond, lShortestLength, anLCSSecond, 0, anLCSSecond.Length);

            // The edit distance, 1 in the ab against ac example.
            return m[d, e];
            
        }

        /// <summary>
        /// Same algorithm as the byte-array overload, with an item being nItemSize characters
        /// compared as substrings.
        /// </summary>
        public static int Compare(ref string sFirst, ref string sSecond, int nItemSize
                            , out int[] anLCSFirst, out int[] anLCSSecond)
        {
            anLCSFirst = null;
            anLCSSecond = null;

            // 初始化d,e
            int d = sFirst.Length / nItemSize;
            int e = sSecond.Length / nItemSize;

            // If either string holds no whole item, nothing matches and the distance is the other
            // string's item count.
            if (d <= 0 || e <= 0)
            {
                anLCSFirst = new int[0];
                anLCSSecond = new int[0];
                return d + e;
            }

            // 初始化m0,j0,i0列
            // 初始化数组m
            int[,] m = new int[d + 1, e + 1];
            int i = 0;
            for (; i <= d; ++i)
            {
                m[i, 0] = i;
            }
            // 初始化数组m
            int j = 1;
            for (; j <= e; ++j)
            {
                m[0, j] = j;
            }

            // 求LCS的长度

            // 穷举每一种情况
            i = 1;
            int lDiagonalPre;
            int lUpPre;
            int lLeftPre;
            for (; i <= d; ++i)
            {
                j = 1;
                for (; j <= e; ++j)
                {
                    // 取出某个位置的三个前继
                    if (CompareItems(ref sFirst, ref sSecond, nItemSize, i, j))
                    {
                        lDiagonalPre = m[i - 1, j - 1];
                    }
                    else
                    {
                        lDiagonalPre = m[i - 1, j - 1] + 1;
                    }
                    lUpPre = m[i - 1, j] + 1;
                    lLeftPre = m[i, j - 1] + 1;
                    // 产生新的乘积矩阵的某个元素
                    if (lDiagonalPre <= lLeftPre)
                    {
                        if (lDiagonalPre <= lUpPre)
                        {
                            m[i, j] = lDiagonalPre;
                        }
                        else if (lUpPre <= lLeftPre)
                        {
                            m[i, j] = lUpPre;
                        }
                        else
                        {
                            m[i, j] = lLeftPre;
                        }
                    }
                    else if (lLeftPre <= lUpPre)
                    {
                        m[i, j] = lLeftPre;
                    }
                    else
                    {
                        m[i, j] = lUpPre;
                    }
                }
            }

            // 反向产生LCS
            int lLength;
            int lShortestLength = (d <= e) ? d : e;
            int[] lDiffPostFirst = new int[lShortestLength];
            int[] lDiffPostSecond = new int[lShortestLength];
            i = d;
            j = e;
            while ((i > 1 && j > 0) || (j > 1 && i > 0))
            {
                lLength = m[i, j];
                lDiagonalPre = m[i - 1, j - 1];
                lUpPre = m[i - 1, j];
                lLeftPre = m[i, j - 1];
                // 判断是哪个方向的前继，并产生一个LCS
                if (lUpPre < lLength) --i;
                else if (lLeftPre < lLength) --j;
                else
                {
                    if (lDiagonalPre == lLength)
                    {
                        lDiffPostFirst[--lShortestLength] = i - 1;
                        lDiffPostSecond[lShortestLength] = j - 1;
                    }
                    --i; --j;
                }
            }
            if (1 == i && 1 == j && m[i - 1, j - 1] == m[i, j])
            {
                lDiffPostFirst[--lShortestLength] = i - 1;
                lDiffPostSecond[lShortestLength] = j - 1;
            }

            // 提取方向后继的数组部分
            anLCSFirst = new int[lDiffPostFirst.Length - lShortestLength];
            anLCSSecond = new int[anLCSFirst.Length];
            Array.Copy(lDiffPostFirst, lShortestLength, anLCSFirst, 0, anLCSFirst.Length);
            Array.Copy(lDiffPostSecond, lShortestLength, anLCSSecond, 0, anLCSSecond.Length);

            return m[d, e];

        }

        /// <summary>
        /// Same algorithm with long indexes, but the whole matrix is still kept in memory. Every
        /// cell comparison seeks and reads both streams, so both must be seekable, and their
        /// positions are left changed afterwards.
        /// </summary>
        public static long Compare(Stream streamFirst, Stream streamSecond, int nItemSize
                            , out long[] anLCSFirst, out long[] anLCSSecond)
        {
            anLCSFirst = null;
            anLCSSecond = null;

            // 初始化d,e
            long d = streamFirst.Length / nItemSize;
            long e = streamSecond.Length / nItemSize;

            // An empty input, or one shorter than a single item, returns the other input's item
            // count with empty match lists.
            if (d <= 0 || e <= 0)
            {
                anLCSFirst = new long[0];
                anLCSSecond = new long[0];
                return d + e;
            }

            // 初始化m0,j0,i0列
            // 初始化数组m
            long[,] m = new long[d + 1, e + 1];
            long i = 0;
            // Item buffers are allocated once and reused by every CompareItems call instead of
            // being allocated per cell.
            byte[] abyteFirst = new byte[nItemSize];
            byte[] abyteSecond = new byte[nItemSize];
            for (; i <= d; ++i)
            {
                m[i, 0] = i;
            }
            // 初始化数组m
            long j = 1;
            for (; j <= e; ++j)
            {
                m[0, j] = j;
            }

            // 求LCS的长度

            // 穷举每一种情况
            i = 1;
            long lDiagonalPre;
            long lUpPre;
            long lLeftPre;
            for (; i <= d; ++i)
            {
                j = 1;
                for (; j <= e; ++j)
                {
                    // 取出某个位置的三个前继
                    if (CompareItems(streamFirst, streamSecond, nItemSize, i, j, abyteFirst, abyteSecond))
                    {
                        lDiagonalPre = m[i - 1, j - 1];
                    }
                    else
                    {
                        lDiagonalPre = m[i - 1, j - 1] + 1;
                    }
                    lUpPre = m[i - 1, j] + 1;
                    lLeftPre = m[i, j - 1] + 1;
                    // 产生新的乘积矩阵的某个元素
                    if (lDiagonalPre <= lLeftPre)
                    {
                        if (lDiagonalPre <= lUpPre)
                        {
                            m[i, j] = lDiagonalPre;
                        }
                        else if (lUpPre <= lLeftPre)
                        {
                            m[i, j] = lUpPre;
                        }
                        else
                        {
                            m[i, j] = lLeftPre;
                        }
                    }
                    else if (lLeftPre <= lUpPre)
                    {
                        m[i, j] = lLeftPre;
                    }
                    else
                    {
                        m[i, j] = lUpPre;
                    }
                }
            }

            // 反向产生LCS
            long lLength;
            long lShortestLength = (d <= e) ? d : e;
            long[] lDiffPostFirst = new long[lShortestLength];
            long[] lDiffPostSecond = new long[lShortestLength];
            i = d;
            j = e;
            while ((i > 1 && j > 0) || (j > 1 && i > 0))
            {
                lLength = m[i, j];
                lDiagonalPre = m[i - 1, j - 1];
                lUpPre = m[i - 1, j];
                lLeftPre = m[i, j - 1];
                // 判断是哪个方向的前继，并产生一个LCS
                if (lUpPre < lLength) --i;
                else if (lLeftPre < lLength) --j;
                else
                {
                    if (lDiagonalPre == lLength)
                    {
                        lDiffPostFirst[--lShortestLength] = i - 1;
                        lDiffPostSecond[lShortestLength] = j - 1;
                    }
                    --i; --j;
                }
            }
            if (1 == i && 1 == j && m[i - 1, j - 1] == m[i, j])
            {
                lDiffPostFirst[--lShortestLength] = i - 1;
                lDiffPostSecond[lShortestLength] = j - 1;
            }

            // 提取方向后继的数组部分
            anLCSFirst = new long[lDiffPostFirst.LongLength - lShortestLength];
            anLCSSecond = new long[lDiffPostFirst.LongLength - lShortestLength];
            Array.Copy(lDiffPostFirst, lShortestLength, anLCSFirst, 0, anLCSFirst.LongLength);
            Array.Copy(lDiffPostSecond, lShortestLength, anLCSSecond, 0, anLCSSecond.LongLength);

            return m[d, e];

        }

        private static bool CompareItems(ref byte[] abyteFirst, ref byte[] abyteSecond, int nItemSize, int nX, int nY)
        {
            // Items are numbered from 1, so item nX starts at byte (nX-1)*nItemSize: item 3 of
            // size 4 starts at byte 8.
            return CompareHelper.CompareByteArrays(ref abyteFirst, ref abyteSecond, nItemSize, (nX - 1) * nItemSize, (nY - 1) * nItemSize);
        }

        private static bool CompareItems(ref string sFirst, ref string sSecond, int nItemSize, int nX, int nY)
        {
            // d and e count only whole items, so each Substring stays within the string.
            string s1 = sFirst.Substring((nX - 1) * nItemSize, nItemSize);
            string s2 = sSecond.Substring((nY - 1) * nItemSize, nItemSize);
            return s1 == s2;
        }

        private static bool CompareItems(Stream streamFirst, Stream streamSecond, int nItemSize, long nX, long nY, byte[] abyteFirst, byte[] abyteSecond)
        {
            streamFirst.Position = (nX - 1) * nItemSize;
            streamSecond.Position = (nY - 1) * nItemSize;
            streamFirst.Read(abyteFirst, 0, nItemSize);
            streamSecond.Read(abyteSecond, 0, nItemSize);
            int nPos = 0;
            // Counts the equal leading bytes; the items match only when that count reaches
            // nItemSize.
            for (; nPos < nItemSize && abyteFirst[nPos] == abyteSecond[nPos]; ++nPos) ;
            return nPos == nItemSize;
        }
    }
}
