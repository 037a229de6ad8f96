using System;
using System.Collections;
using System.Collections.Generic;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Tells how the items of a collection hold their values.
    /// </summary>
    public static class CollectionHelper
    {
        public enum CollectionTypes
        {
            IDictionaryByStringCollection,
            IDictionaryByIntCollection,
            IDictionaryByGuidCollection,
            IDictionaryCollection,
            ICollectionCollection
        }

        /// <summary>
        /// Generic dictionaries of T by string, int or Guid keys come first, since they are
        /// non-generic dictionaries too; any other collection enumerates its values directly.
        /// </summary>
        public static CollectionTypes DefineCollectionType<T>(ICollection icol)
        {
            if (icol is IDictionary<string, T>)
                return CollectionTypes.IDictionaryByStringCollection;
            if (icol is IDictionary<int, T>)
                return CollectionTypes.IDictionaryByIntCollection;
            if (icol is IDictionary<Guid, T>)
                return CollectionTypes.IDictionaryByGuidCollection;
            if (icol is IDictionary)
                return CollectionTypes.IDictionaryCollection;
            return CollectionTypes.ICollectionCollection;
        }
    }
}
