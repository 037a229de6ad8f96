/*
 * Enumerates the values of a non-generic collection as T. For dictionaries keyed by string, int or
 * Guid it takes KeyValuePair.Value, for a non-generic dictionary DictionaryEntry.Value, and for a
 * plain collection the element itself cast to T. The kind is fixed once in the constructor, and
 * Current converts each element by that kind. One instance is both enumerator and enumerable, and
 * each GetEnumerator call starts a new instance over the same collection.
 */
namespace Quest.Compare.General.Sys
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class ItemValueListEnumerator<T> : IEnumerator<T>, IEnumerable<T>
    {
        private ICollection _icol;
        private IEnumerator _ienumerator;
        /// <summary>
        /// Chosen once from the collection and T; Current switches on it for every element.
        /// </summary>
        private CollectionHelper.CollectionTypes _collectionTypes;

        public ItemValueListEnumerator(ICollection icol)
        {
            _icol = icol;
            // The enumerator taken here serves this instance; each GetEnumerator gives a fresh
            // instance, so the values can be enumerated again.
            _ienumerator = _icol.GetEnumerator();
            _collectionTypes = CollectionHelper.DefineCollectionType<T>(icol);
        }

        T IEnumerator<T>.Current
        {
            get
            {
                T retEnumerator = default(T);


                // Any kind not listed here leaves default(T), so Current yields null or zero for
                // it.
                switch (_collectionTypes)
                {
                    case CollectionHelper.CollectionTypes.IDictionaryByStringCollection:
                        retEnumerator = ((KeyValuePair<string, T>)_ienumerator.Current).Value;
                        break;
                    case CollectionHelper.CollectionTypes.IDictionaryByIntCollection:
                        retEnumerator = ((KeyValuePair<int, T>)_ienumerator.Current).Value;
                        break;
                    case CollectionHelper.CollectionTypes.IDictionaryByGuidCollection:
                        retEnumerator = ((KeyValuePair<Guid, T>)_ienumerator.Current).Value;
                        break;
                    case CollectionHelper.CollectionTypes.IDictionaryCollection:
                        retEnumerator = (T)((DictionaryEntry)_ienumerator.Current).Value;
                        break;

                    // A plain cast, so an element that is not a T throws InvalidCastException.
                    case CollectionHelper.CollectionTypes.ICollectionCollection:
                        retEnumerator = (T)_ienumerator.Current;
                        break;
                }

                return retEnumerator;
            }
        }

        /// <summary>
        /// Moves the wrapped enumerator; Current then converts whatever element it stands on.
        /// </summary>
        bool IEnumerator.MoveNext() { return _ienumerator.MoveNext(); }

        /// <summary>
        /// Goes through the generic Current so both views return the same converted value.
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                IEnumerator<T> ienT = this;

                return ienT.Current;
            }
        }

        void IEnumerator.Reset() { _ienumerator.Reset(); }

        #region IDisposable Members

        /// <summary>
        /// After this, MoveNext, Reset and Current on this instance throw, because the wrapped
        /// enumerator is null.
        /// </summary>
        public virtual void Dispose()
        {
            _ienumerator = null;
            _icol = null;
        }

        #endregion

        #region IEnumerable<T> Members

        /// <summary>
        /// Returns a new instance over the same collection, so each foreach has its own position
        /// and disposes only its own enumerator.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator() { return new ItemValueListEnumerator<T>(_icol); }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Routes through the generic method, so the non-generic call also returns a fresh
        /// instance.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerable<T> ienumerableT = this;
            return ienumerableT.GetEnumerator();
        }

        #endregion

        public CollectionHelper.CollectionTypes CollectionType { [System.Diagnostics.DebuggerStepThrough] get { return _collectionTypes; } }
    }
}
