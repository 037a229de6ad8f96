using System;
using System.Reflection;

namespace Quest.Compare.General.Sys
{
    public class CompareHelper
    {
        /// <summary>
        /// Compares nLength bytes starting at nX in the first array and nY in the second, stopping
        /// at the first mismatch. An nLength of zero returns true. For {1,2,3} and {9,2,3} with
        /// nLength 2 and both offsets 1, the result is true.
        /// </summary>
        public static bool CompareByteArrays(ref byte[] abyteFirst, 
                                    ref byte[] abyteSecond,
                                    Int32 nLength,
                                    Int32 nX, Int32 nY)
        {
            Int32 nI = 0;
            // Indexes are only checked as they are reached. A mismatch before an array ends
            // returns false, while reaching past either end throws IndexOutOfRangeException.
            while (nI < nLength &&
                        abyteFirst[nX + nI] == abyteSecond[nY + nI])
                nI++;
            return (nI == nLength);
        }

        public static bool CompareByteArrays(Byte[] abyteFirst, 
                                    Byte[] abyteSecond,
                                    Int32 nLength,
                                    Int32 nX, Int32 nY)
        {
            // The arrays are passed by ref only to match the other overload; neither overload
            // reassigns them.
            return (CompareHelper.CompareByteArrays
                        (ref abyteFirst, ref abyteSecond, nLength, nX, nY));
        }

        /// <summary>
        /// Generic class to copy all properties of the same type and name 
        /// from one object to another 
        /// </summary>
        public static bool TryCopyProperties(object oCopyFrom, object oCopyTo)
        {
            return (TryCopyProperties(oCopyFrom, oCopyTo, BindingFlags.Instance | BindingFlags.Public));
        }
        /// <summary>
        /// Generic method to  copy all properties to from one class to another, 
        /// by default only instance type Public properties are considered
        /// </summary>
        /// <param name="oCopyFrom"></param>
        /// <param name="oCopyTo"></param>
        /// <param name="ePropertiesToCopy">Turns BindingFlags into a bit mask and only copies properties that match. Learn about bit masks and the | and & operators</param>
        /// <returns>True in successful else false. Fails if oCopyTo is not a subtype of the oCopyFrom</returns>
        /// <example>
        ///public void PopulateEquivalentSubObjects()
        ///{
        ///    if (m_holdtimes0 == null)
        ///        m_holdtimes0 = new DXGridHoldTimes();
        ///    if (m_holdrates0 == null)
        ///        m_holdrates0 = new DXGridHoldRates();

        ///    CompareHelper.TryCopyProperties
        ///        (m_holdtimes0, m_holdtimes1,
        ///        BindingFlags.Public | BindingFlags.Instance);
        ///    CompareHelper.TryCopyProperties
        ///        (m_holdrates0, m_holdrates1,
        ///        BindingFlags.Public | BindingFlags.Instance);

        ///    if (m_holdtimes1.HoldTimes.Count > 0)
        ///        DX092HoldTimes = true;
        ///    if (m_holdrates1.HoldRates.Count > 0)
        ///        DX092HoldRates = true;
        ///}
        ///</example>
        public static bool TryCopyProperties(object oCopyFrom, 
                                             object oCopyTo,
                                             BindingFlags bindingFlagsPropertiesToCopy)
        {
            Type typeFrom = oCopyFrom.GetType();
            Type typeTo = oCopyTo.GetType();
            // oCopyTo must be the same type as oCopyFrom or derive from it, so every source
            // property also exists on the target. Otherwise nothing is copied and false is
            // returned. A null argument throws here.
            if (!typeTo.Equals(typeFrom) &&
                !typeTo.IsSubclassOf(typeFrom))
                return (false);
            // Get a list of all the properties of the From Type
            PropertyInfo[] aproinfo =
                typeFrom.GetProperties(bindingFlagsPropertiesToCopy);

            // go through each property
            PropertyInfo proinfoTo = null;
            object oValue = null;
            foreach(PropertyInfo proinfoFrom in aproinfo)
            {
                proinfoTo = typeTo.GetProperty
                                        (proinfoFrom.Name,
                                        bindingFlagsPropertiesToCopy);
                // Make sure the To Property is read/write; indexers have no single value and are
                // not copied
                if (proinfoFrom.CanRead &&
                    proinfoTo.CanWrite &&
                    proinfoFrom.GetIndexParameters().Length == 0)
                {
                    // Values are assigned as they are, so a reference-type property ends up shared
                    // by both objects rather than duplicated.
                    oValue = proinfoFrom.GetValue(oCopyFrom, null);
                    // Note: if there were index parameters then 
                    // the third parameter would have been set
                    proinfoTo.SetValue(oCopyTo, oValue, 
                                        bindingFlagsPropertiesToCopy,
                                        null, null, null);
                }
            }
            // True only means the type check passed. Properties skipped as read-only or indexed do
            // not change the result.
            return (true);
        }
    }

    /// <summary>
    /// Generic class to allow a subtype<TTypeToDeserialize> to be updated 
    /// when deserialized
    /// </summary>
    /// <typeparam name="TTypeToDeserialize"></typeparam>
    public class CloneDeserializationBinder<TTypeToDeserialize> : CloneDeserializationBinderByType
    {
        public CloneDeserializationBinder() : base(typeof(TTypeToDeserialize))
        {
        }
    }
}
