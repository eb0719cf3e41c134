using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using LorroTix.Filters;

namespace LorroTix.Collections.Observables
{
    /// <summary>
    /// A Readonly ObservableCollecion that acts as an unfiltered or filtered view of an underlying
    /// ObservableCollection.
    /// </summary>
    public class FilteredObservableCollection<T> : NotifyPropertyChangedBase, IList, IList<T>, IFilterableCollection, INotifyCollectionChanged
    {
        /// <summary>
        /// The collection containing filtered results of the underlying list. This will only
        /// be used when applying a filter.
        /// </summary>
        protected readonly IList<T> _filteredList;

        /// <summary>
        /// The filter being applied to the collection
        /// </summary>
        private Filter _filter;

        /// <summary>
        /// A flag indicating whether a filter is currently being applied to the collection
        /// </summary>
        private bool _isFiltered;

        /// <summary>
        /// The source collection.
        /// </summary>
        protected readonly IList<T> _underlyingList;

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        /// 
        /// <value>
        /// The handlers of this event will be called when the underlying resources of the collection change.
        /// Specifically, this event will fire when the list is filtered or after the items are sorted.
        /// </value>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilteredObservableCollection{T}" /> class.
        /// </summary>
        /// 
        /// <exception cref="ArgumentNullException">
        ///     When <paramref name="underlyingList" /> is <c>null</c>.
        /// </exception>
        public FilteredObservableCollection(IList<T> underlyingList)
        {
            if (underlyingList == null)
            {
                throw new ArgumentNullException("underlyingList");
            }

            // The subscription below needs INotifyCollectionChanged. The next check requires IList
            // because CopyTo(Array, int) and SyncRoot cast the underlying list to it.
            if (!(underlyingList is INotifyCollectionChanged))
            {
                throw new ArgumentException("Underlying collection must implement INotifyCollectionChanged", "underlyingList");
            }

            if (!(underlyingList is IList))
            {
                throw new ArgumentException("Underlying collection must implement IList", "underlyingList");
            }

            // This virtual call runs in the base constructor, before a derived constructor body.
            // An override must not rely on fields that the derived constructor sets.
            _filteredList = GetNewFilteredList();
            _underlyingList = underlyingList;
            ((INotifyCollectionChanged)_underlyingList).CollectionChanged += OnUnderlyingListChanged;
        }

        /// <summary>
        /// When overridden in a derived class, gets an instance of <see cref="IList{T}" /> to be used to
        /// store items in the filtered list.
        /// </summary>
        /// 
        /// <returns>An instance of <see cref="IList{T}"/>.</returns>
        protected virtual IList<T> GetNewFilteredList()
        {
            return new List<T>();
        }

        #region IList methods

        /// <summary>
        /// Not supported
        /// </summary>
        /// 
        /// <exception cref="InvalidOperationException" />
        int IList.Add(object value)
        {
            // All mutating members throw. Changes must be made on the underlying list, which this
            // view then follows.
            throw new InvalidOperationException("FilteredObservableCollections are read-only");
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// 
        /// <exception cref="InvalidOperationException" />
        void ICollection<T>.Add(T item)
        {
            throw new InvalidOperationException("FilteredObservableCollections are read-only");
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// 
        /// <exception cref="InvalidOperationException" />
        void IList.Clear()
        {
            throw new InvalidOperationException("FilteredObservableCollections are read-only");
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// 
        /// <exception cref="InvalidOperationException" />
        void ICollection<T>.Clear()
        {
            throw new InvalidOperationException("FilteredObservableCollections are read-only");
        }

        /// <summary>
        /// Determines whether the list contains a given item
        /// </summary>
        /// 
        /// <param name="item">The item to search for</param>
        /// <returns><c>true</c> when the collection contains <paramref name="item" />, otherwise <c>false</c>.</returns>
        public bool Contains(T item)
        {
            // When filtered, items in the source that fail the filter report false.
            if (IsFiltered)
            {
                return _filteredList.Contains(item);
            }

            return _underlyingList.Contains(item);
        }

        /// <summary>
        /// Determines whether the list contains a given item
        /// </summary>
        /// 
        /// <param name="value">The item to serach for</param>
        /// <returns><c>true</c> when the collection contains <paramref name="value" />, otherwise <c>false</c>.</returns>
        public bool Contains(object value)
        {
            // value must be a T. Any other type throws InvalidCastException, as does null when T
            // is a value type.
            return Contains((T)value);
        }

        /// <summary>
        /// Copies the elements of the list to an <see cref="Array" />, starting at a specified index.
        /// </summary>
        /// 
        /// <param name="array">The array to copy items to.</param>
        /// <param name="index">The zero-based index in <paramref name="array" /> at which copying begins.</param>
        /// 
        /// <exception cref="ArgumentException">
        ///     When <c>this.IsFiltered</c> is <c>true</c> and the destination array is not large enough to accommodate all filtered
        ///     items.
        /// </exception>
        public void CopyTo(Array array, int index)
        {
            if (IsFiltered)
            {
                // Space is checked up front so a short array gets no partial copy. An array of
                // length 10 with index 7 has 3 free slots, so 4 filtered items throw.
                if ((array.Length - index) < Count)
                {
                    throw new ArgumentException("Array not big enough", "array");
                }

                int current = index;
                foreach (T item in _filteredList)
                {
                    // Array.SetValue is used because the destination type is not known statically.
                    // An incompatible element type throws InvalidCastException.
                    array.SetValue(item, current);
                    current++;
                }
            }
            else
            {
                ((IList)_underlyingList).CopyTo(array, index);
            }
        }

        /// <summary>
        /// Copies the elements of the list to an array, starting at a specified index.
        /// </summary>
        /// 
        /// <param name="array">The array to copy to.</param>
        /// <param name="arrayIndex">The zero-based index in <paramref name="array" /> at which copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            if (IsFiltered)
            {
                _filteredList.CopyTo(array, arrayIndex);
            }
            else
            {
                _underlyingList.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// Sets <paramref name="filter" /> as the current filter to apply to the collection. Setting this value
        /// will cause the filter to be applied immediately, meaning that the value of <c>Count</c> will be
        /// updated after this method is called.
        /// </summary>
        /// 
        /// <param name="filter">The <see cref="Filter"/> to apply to the collection</param>
        /// 
        /// <exception cref="ArgumentNullException">
        ///     When <paramref name="filter" /> is <c>null</c>.
        /// </exception>
        public void ApplyFilter(Filter filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            // Null is rejected here. ClearFilter is the way to remove a filter.
            Filter = filter;
        }

        /// <summary>
        /// Refreshes the filtered set and notifies the view of the changes made to the list.
        /// </summary>
        /// 
        /// <remarks>
        /// A refresh results in a call to RaiseResetCollection which in turn causes the collection to raise
        /// a CollectionChanged event with the NotifyCollectionChangedAction.Reset action. While refreshing is
        /// deferred, the refresh is only flagged as needed and is applied when the deferral ends.
        /// </remarks>
        public void RefreshResults()
        {
            if (IsRefreshDeferred)
            {
                // The refresh is only flagged here and runs when the outermost deferral ends.
                _isRefreshNeeded = true;
                return;
            }

            UpdateFilteredItems();
            // The reset is raised after the rebuild, so handlers see the updated contents.
            RaiseResetCollection();
        }

        /// <summary>
        /// Returns an <see cref="IEnumerator{T}" /> for the list.
        /// </summary>
        /// 
        /// <returns>
        ///     An <see cref="IEnumerator{T}" /> for the list filtered items if the collection is filtered or the underlying list if
        ///     not.
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            if (IsFiltered)
            {
                return _filteredList.GetEnumerator();
            }

            return _underlyingList.GetEnumerator();
        }

        /// <summary>
        /// Determines the index of a specific <see cref="System.Object" /> in the list.
        /// </summary>
        /// 
        /// <returns>The index of <paramref name="value" /> if it is found in the list, otherwise -1.</returns>
        public int IndexOf(object value)
        {
            // Same cast rule as Contains(object): a value that is not a T throws rather than
            // returning -1.
            return IndexOf((T)value);
        }

        /// <summary>
        /// Determines the index of a specific item in the list.
        /// </summary>
        /// 
        /// <returns>The index of <paramref name="item" /> if it is found in the list, otherwise -1.</returns>
        public int IndexOf(T item)
        {
            if (IsFiltered)
            {
                return _filteredList.IndexOf(item);
            }

            return _underlyingList.IndexOf(item);
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// 
        /// <exception cref="InvalidOperationException" />
        void IList<T>.Insert(int index, T item)
        {
            throw new InvalidOperationException("FilteredObservableCollections are read-only");
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// 
        /// <exception cref="InvalidOperationException" />
        void IList.Insert(int index, object value)
        {
            throw new InvalidOperationException("FilteredObservableCollections are read-only");
        }

        /// <summary>
        /// Event handler for the CollectionChanged event of the underlying collection. In an instance of
        /// <see cref="FilteredObservableCollection{T}" /> this handler will not attempt to determine which items
        /// were added or removed from the collection, instead, a NotifyCollectionChangedAction.Reset notification
        /// is raised and the filter applied to the collection. If the View that is bound to this instance's
        /// CollectionChanged event can only handle notifications with that specific action, this approach is
        /// recommended.
        /// </summary>
        /// 
        /// <remarks>
        /// In a derived class, to support more specific behavior (such as a single item added or removed) the clients
        /// must override this methods and the <see cref="RaiseCollectionChanged"/> method. When overriding this method,
        /// the protected members <see cref="_filteredList"/> and <see cref="_underlyingList"/> are the references
        /// that should be updated based on the event's type.
        /// </remarks>
        protected virtual void OnUnderlyingListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every kind of source change, including a single add or remove, leads to a full
            // re-filter and a Reset.
            UpdateFilteredItems();
            RaiseResetCollection();
            // UnfilteredCount depends only on the underlying list, so this is the only place it is
            // announced.
            RaisePropertyChanged("UnfilteredCount");
        }

        /// <summary>
        /// Raises the CollectionChanged with action = NotifyCollectionChangedAction.Reset with changedItem = null
        /// </summary>
        protected virtual void RaiseResetCollection()
        {
            // A Reset carries no item details, so bound views must re-read the whole list.
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Raises the CollectionChanged event
        /// </summary>
        /// 
        /// <param name="args">The arguments to the event</param>
        protected virtual void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, args);
            }

            // "Item[]" and "Count" are raised after every collection notification, even when the
            // count is unchanged, so bindings to the indexer and Count re-read.
            RaisePropertyChanged("Item[]");
            RaisePropertyChanged("Count");
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// 
        /// <exception cref="InvalidOperationException" />
        bool ICollection<T>.Remove(T item)
        {
            throw new InvalidOperationException("FilteredObservableCollections are read-only");
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// 
        /// <exception cref="InvalidOperationException" />
        void IList.Remove(object value)
        {
            throw new InvalidOperationException("FilteredObservableCollections are read-only");
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// 
        /// <exception cref="InvalidOperationException" />
        void IList.RemoveAt(int index)
        {
            throw new InvalidOperationException("FilteredObservableCollections are read-only");
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// 
        /// <exception cref="InvalidOperationException" />
        void IList<T>.RemoveAt(int index)
        {
            throw new InvalidOperationException("FilteredObservableCollections are read-only");
        }

        /// <summary>
        /// Removes the current filter from the collection.
        /// </summary>
        public void ClearFilter()
        {
            // This goes through the setter so handlers are detached. If the filter was already
            // empty, no reset is raised.
            Filter = null;
        }

        /// <summary>
        /// Returns an <see cref="System.Collections.IEnumerator" />  for the list.
        /// </summary>
        /// 
        /// <returns>
        ///     An <see cref="System.Collections.IEnumerator" />  for the list filtered items if the collection is filtered or the
        ///     underlying list if not.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            if (IsFiltered)
            {
                return _filteredList.GetEnumerator();
            }

            return _underlyingList.GetEnumerator();
        }

        /// <summary>
        /// Applies the current filter to the underlying collection and caches the filtered items
        /// </summary>
        protected virtual void UpdateFilteredItems()
        {
            // While deferred, the filtered list is left unchanged and the rebuild is only flagged
            // for EndDefer.
            if (IsRefreshDeferred)
            {
                _isRefreshNeeded = true;
                return;
            }

            // The filtered list is cleared even when no filter applies. When unfiltered, all reads
            // go to the underlying list, so the cleared list is not used.
            _filteredList.Clear();
            if (IsFiltered)
            {
                foreach (T item in _underlyingList)
                {
                    // Items are added in underlying order, and duplicates that pass are kept. If
                    // the underlying list is [a, b, c] and only b and c pass, the filtered list is
                    // [b, c].
                    if (_filter.PassesFilter(item))
                    {
                        _filteredList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the current filter applied to the collection.
        /// </summary>
        /// 
        /// <value>The <see cref="Filter" /> that will be executed against items in the collection.</value>
        public virtual Filter Filter
        {
            get
            {
                return _filter;
            }

            set
            {
                // An empty filter is either null or a FilterGroup with no child filters. Both
                // count as "no filtering", so switching from null to an empty group, or back,
                // leaves IsFiltered false and raises no reset.
                bool wasEmptyFilter = (_filter == null ||
                                       ((_filter as FilterGroup) != null &&
                                        ((FilterGroup)_filter).Filters.Count == 0));

                bool willBeEmptyFilter = (value == null ||
                                          ((value as FilterGroup) != null &&
                                           ((FilterGroup)value).Filters.Count == 0));

                // Only a change between two empty filters skips the refresh. Reassigning the same
                // non-empty filter still re-runs it, because this flag stays false even though the
                // subscription block below is skipped.
                bool notChangingFilter = wasEmptyFilter && willBeEmptyFilter;

                // The old filter's handlers are detached before the field is replaced, and the new
                // filter's handlers are attached after. At any time only the current filter can
                // trigger a refresh.
                if (_filter != value)
                {
                    if (_filter != null)
                    {
                        _filter.PropertyChanged -= FilterPropertyChanged;
                    }

                    if ((_filter as FilterGroup) != null)
                    {
                        ((FilterGroup)_filter).Filters.CollectionChanged -= OnFilterGroupFiltersCollectionChanged;
                    }

                    _filter = value;

                    RaisePropertyChanged("Filter");
                    // This must be set before UpdateFilteredItems runs below. That method fills
                    // the filtered list only while IsFiltered is true, so the wrong order would
                    // leave it empty or stale.
                    IsFiltered = !willBeEmptyFilter;

                    if (_filter != null)
                    {
                        _filter.PropertyChanged += FilterPropertyChanged;
                    }

                    if ((_filter as FilterGroup) != null)
                    {
                        ((FilterGroup)_filter).Filters.CollectionChanged += OnFilterGroupFiltersCollectionChanged;
                    }
                }

                // don't update if the previous and new filter are null
                // don't update if the previous and new filter are empty
                if (!notChangingFilter)
                {
                    UpdateFilteredItems();
                    RaiseResetCollection();
                }

            }
        }

        /// <summary>
        /// Event handler for the CollectionChanged event of the current filter if it's a <see cref="FilterGroup" />.
        /// </summary>
        protected virtual void OnFilterGroupFiltersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The group can lose its last child filter without the Filter property changing.
            // IsFiltered is recomputed first so an emptied group shows every underlying item
            // again.
            IsFiltered = ((FilterGroup)_filter).Filters.Count > 0;
            UpdateFilteredItems();
            RaiseResetCollection();
        }

        /// <summary>
        /// Event handler for the PropertyChanged event on the current filter.
        /// </summary>
        protected virtual void FilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A property change can alter a filter's outcome without replacing it. The
            // empty-filter rule is reapplied and the filtered set rebuilt.
            bool wasEmptyFilter = (_filter == null ||
                                       ((_filter as FilterGroup) != null &&
                                        ((FilterGroup)_filter).Filters.Count == 0));
            IsFiltered = !wasEmptyFilter;
            UpdateFilteredItems();
            RaiseResetCollection();
        }

        /// <summary>
        /// Gets a value indicating whether the list contains filtered items.
        /// </summary>
        /// 
        /// <value>
        /// <c>true</c> if the list contains filtered items; <c>false</c> if the list contains all unfiltered items.
        /// </value>
        public virtual bool IsFiltered
        {
            get
            {
                return _isFiltered;
            }

            protected set
            {
                if (_isFiltered != value)
                {
                    _isFiltered = value;
                    RaisePropertyChanged("IsFiltered");
                }
            }
        }

        /// <summary>
        /// Gets the number of items in the list.
        /// </summary>
        /// 
        /// <value>The number of filtered items if the list is filtered, the unfiltered number of items otherwise.</value>
        public int Count
        {
            get
            {
                if (IsFiltered)
                {
                    return _filteredList.Count;
                }

                // When not filtered, the count is the source count and the filtered list is not
                // consulted.
                return _underlyingList.Count;
            }
        }

        /// <summary>
        /// Gets the total number of items in the underlying list.
        /// </summary>
        /// 
        /// <value>The total number of items in the underlying list.</value>
        public int UnfilteredCount
        {
            get { return _underlyingList.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a fixed size.
        /// </summary>
        /// 
        /// <value><c>true</c> if this instance has a fixed size; otherwise, <c>false</c>.</value>
        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// 
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to this instance is synchronized (thread safe).
        /// </summary>
        /// 
        /// <value><c>true</c> if this instance is synchronized; otherwise, <c>false</c>.</value>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the value of the item at the given index in the list.
        /// </summary>
        /// 
        /// <param name="index">The zero-based index of the item</param>
        /// <returns>
        /// The item at <paramref name="index" /> if <c>this.IsFiltered</c>, otherwise the unfiltered item at
        /// <paramref name="index"/>.
        /// </returns>
        public T this[int index]
        {
            get
            {
                // When filtered, the index is a position in the filtered set, not the source. With
                // [a, b, c] filtered to [b, c], this[0] returns b.
                return IsFiltered ? _filteredList[index] : _underlyingList[index];
            }

            set
            {
                throw new InvalidOperationException("FilteredObservableCollections are read-only");
            }
        }

        /// <summary>
        /// Gets the SyncRoot of the underlying list or collection used to store the unfiltered and filteres items.
        /// </summary>
        /// 
        /// <value>The SyncRoot of the filtered list if the list is filtered, otherwise that of the underlying list.</value>
        public object SyncRoot
        {
            get
            {
                if (IsFiltered)
                {
                    // An override of GetNewFilteredList must return a type that implements
                    // ICollection, or this cast throws while filtered.
                    return ((ICollection)_filteredList).SyncRoot;
                }

                return ((IList)_underlyingList).SyncRoot;
            }
        }

        /// <summary>
        /// Gets the value of the item at the given index in the list.
        /// </summary>
        /// 
        /// <param name="index">The zero-based index of the item</param>
        /// <returns>
        /// The item at <paramref name="index" /> if <c>this.IsFiltered</c>, otherwise the unfiltered item at
        /// <paramref name="index"/>.
        /// </returns>
        /// 
        /// <exception cref="InvalidOperationException" />
        object IList.this[int index]
        {
            get
            {
                return this[index];
            }

            set
            {
                throw new InvalidOperationException("FilteredObservableCollections are read-only");
            }

        }

        #endregion

        /// <summary>
        /// A private class that ends a deferral of the owner's refresh when <c>Dispose</c> is called.
        /// </summary>
        private class DeferHelper : IDisposable
        {
            /// <summary>
            /// The collection whose refresh is deferred
            /// </summary>
            private FilteredObservableCollection<T> _owner;

            /// <summary>
            /// Initializes a new instance of the <see cref="DeferHelper"/> class.
            /// </summary>
            public DeferHelper(FilteredObservableCollection<T> owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Decrements the owner's defer level and, if the value reaches zero and a refresh is needed, executes a refresh.
            /// </summary>
            public void Dispose()
            {
                // Ends this deferral on the owner, which refreshes if it was the last one and a
                // refresh is flagged.
                _owner.EndDefer();
            }
        }

        /// <summary>
        /// Increments the defer level of the collection and returns an object that ends the deferral when disposed.
        /// While the deferral is active, refreshes are only flagged as needed.
        /// </summary>
        public virtual IDisposable DeferRefresh()
        {
            // Each call must be paired with exactly one Dispose of the returned object, since
            // every Dispose decrements the level.
            _deferLevel++;
            return new DeferHelper(this);
        }

        /// <summary>
        /// Ends a deferral started by <see cref="DeferRefresh"/> and refreshes the results if the last deferral
        /// ended and a refresh is needed.
        /// </summary>
        private void EndDefer()
        {
            _deferLevel--;
            // Only the outermost deferral triggers the refresh. After two DeferRefresh calls the
            // level is 2: the first Dispose brings it to 1 and does nothing, and the second brings
            // it to 0 and refreshes if flagged.
            if (_deferLevel == 0 && _isRefreshNeeded)
            {
                RefreshResults();
            }
        }

        /// <summary>
        /// The level of the DeferRefresh requests; If this value is > 0, flagged operations will not be executed
        /// against the collection until the defer dispose is called.
        /// </summary>
        private int _deferLevel;

        /// <summary>
        /// Indicates that things have changed that would require a refresh once the deferral ends.
        /// </summary>
        protected bool _isRefreshNeeded;

        /// <summary>
        /// Returns true if the refresh is deferred.
        /// </summary>
        protected bool IsRefreshDeferred
        {
            get { return _deferLevel > 0; }
        }
    }
}
