using System;
using System.Text;
using System.Collections;
using App.Caching;
using App.Collections;
using App.Data;
using AppGlobals;
using AnimationEditor;


namespace App.Data
{
    /// <summary>
    ///     Represents a set of model resources that correspond to some criteria.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         This class is the placeholder for actual ResourceList implementations that
    ///         retrieve sets of resources meeting certain criteria. Since ResourceLists
    ///         are use-specific (even though the interface is substantially the same)
    ///         you will not create these objects directly, but you will want to know
    ///         about the facilities provided by this class.
    ///     </para>
    /// </remarks>
    public abstract class ResourceList : IDataTable, IDisposable, IEnumerable
    {
        /// <summary>The current sort order, or null when the list is unsorted</summary>
        protected SortSpec sortSpec;
        private bool initialized;
        /// <summary>The IDs of the resources in this list</summary>
        protected IntArrayList resources = new IntArrayList();

        #region Constructor & Destructor
        /// <summary>
        ///     Do not use this constructor, use the protected version with an argument
        /// </summary>
        protected ResourceList() => initialized = false;
        /// <summary>Create a ResourceList and indicate whether it is connected to global events</summary>
        protected ResourceList( bool connectToEvents )
        {
            if( connectToEvents)
            {
                SubscribeEvents();
            }
            else
            {
                // don't init
                initialized = false;
            }
        }
        #endregion

        #region Event definitions

        /// <summary>Event raised when a resource is added to this list</summary>
        public event TileHandler ResourceAdded;
        /// <summary>Event raised when resource is removed from this list</summary>
        public event TileHandler ResourceRemoved;
        /// <summary>Event raised when a property or link of a resource in this list changes</summary>
        public event IndexHandler IndexChanged;

        public void AddResourceAdded( TileHandler handler ) => ResourceAdded += handler;

        public void RemoveResourceAdded( TileHandler handler ) => ResourceAdded -= handler;

        public void AddResourceRemoved( TileHandler handler ) => ResourceRemoved += handler;

        public void RemoveResourceRemoved( TileHandler handler ) => ResourceRemoved -= handler;

        public void AddIndexChanged( IndexHandler handler ) => IndexChanged += handler;

        public void RemoveIndexChanged( IndexHandler handler ) => IndexChanged -= handler;
        #endregion

        /// <summary>Subscribe to the global resource events</summary>
        protected void SubscribeEvents()
        {
            // The flag is set before subscribing. IsInitialized reports it, and both DisposeCore
            // and the Dispose override in SelectResourceList rely on it.
            initialized = true;
            ResourceStore.GetInstance().ResourceChanged += new EntityHandler( OnResourcePropertyChanged );
            ResourceStore.GetInstance().ResourceDeleted += new EventHandler( OnResourceDeleted );
            ResourceStore.GetInstance().LinkAdded += new ItemEventHandler( OnLinkChanged );
            ResourceStore.GetInstance().LinkDeleted += new ItemEventHandler( OnLinkChanged );
        }

        /// <summary>
        ///     Insert a resource at the right position in the list. Raises ResourceAdded event.
        /// </summary>
        /// <param name="res">The resource, which must be in the model resource store</param>
        protected void AddResource( IRecord res )
        {
            int index;
            // The insert index and the insert happen under one lock, so no other change can slip
            // in between them.
            lock( this )
            {
                index = GetInsertIndex( res );
                resources.Insert( index, res.ResourceId );
            }
            // The event is raised after the lock is released, so handlers do not run under this
            // list's lock.
            RaiseResourceAdded( res, index );
        }

        /// <summary>
        ///     Insert a resource with the given ID at the right position in the list. Raises ResourceAdded event.
        /// </summary>
        /// <param name="id">The ID, which must identify a resource that exists</param>
        protected void AddResourceById( int id )
        {
            int index;
            lock( this )
            {
                // When the list is unsorted, the ID is appended without loading the resource. It
                // is only fetched to find its sorted slot.
                index = resources.Count;
                if( sortSpec != null)
                {
                    index = GetInsertIndex( ResourceStore.GetInstance().GetResource( id ) );
                }
                resources.Insert( index, id );
            }
            if( ResourceAdded != null)
            {
                // The resource is fetched only when there are subscribers, to fill the event
                // arguments.
                ResourceAdded( this, new ResourceIdEventArgs( ResourceStore.GetInstance().GetResource( id ), index ) );
            }
        }


        private void RaiseResourceAdded( IRecord res, int index )
        {
            if( ResourceAdded != null)
            {
                ResourceAdded( this, new ResourceIdEventArgs( res, index ) );
            }
        }


        /// <summary>
        ///     Add multiple resources by ID - optimised for when you are adding a collection
        /// </summary>
        /// <param name="ids">A collection of integer Ids to add</param>
        protected void AddResources( ICollection ids )
        {
            // The IDs are appended without sorting, without a duplicate check and without raising
            // ResourceAdded. In a sorted list, callers must supply them already in order.
            resources.AddRange( ids );
        }

        /// <summary>
        ///     Handles global delete events so we can update ourselves
        /// </summary>
        private void OnResourceDeleted( object sender, EventArgs e )
        {
            // The sender must be the deleted IRecord, or this cast throws.
            IRecord res = (IRecord)sender;
            lock( this)
            {
                // FindIndex may be overridden to reject resources quickly, and IndexOf always
                // searches the IDs. A subclass whose FindIndex disagrees with the plain search for
                // a deleted resource makes this throw while the lock is held.
                int index = FindIndex( res );
                int plainIndex = IndexOf( res );
                if( index != plainIndex )
                {
                    throw new ResourceException( "IndexOf/QuickIndexOf mismatch" );
                }
                if( index >= 0 )
                {
                    RaiseResourceRemoved( res, index );
                }
            }
        }

        /// <summary>
        ///     Remove a resource from this list, if it is participating
        /// </summary>
        /// <param name="res">The resource to remove</param>
        protected internal void UpdateResourceIndex( IRecord res )
        {
            lock( this)
            {
                // The ID lookup bypasses any FindIndex override, so subclass filters play no part
                // here.
                int index = IndexOfId( res.ResourceId );
                if( index >= 0 )
                {
                    RaiseResourceRemoved( res, index );
                }
            }
        }

        /// <summary>
        ///     Raises the ResourceRemoved event in a safe manner.
        /// </summary>
        /// <param name="index">An index of the resource to remove</param>
        protected void RaiseResourceRemoved( IRecord res, int index )
        {
            // The ID is removed in the finally block, after the handlers have run, so the list
            // length stays correct even if a handler throws. While ResourceRemoved handlers run,
            // the resource is still in the list at the given index.
            try
            {
                if( ResourceRemoved != null)
                {
                    ResourceRemoved( this, new ResourceIdEventArgs( res, index ) );
                }
            }
            finally
            {
                // remove the resource from the array stores when we're done, to maintain the correct length
                resources.RemoveAt( index );
            }
        }

        /// <summary>Get the offset in this list where the resource is stored</summary>
        /// <remarks>Given a resource, use this method to find the position in the list where it is stored.
        /// <para>The index is relative to the sort order - if no sort order is set
        /// the index is merely the position in the results
        /// </para>
        /// </remarks>
        public int IndexOf( IRecord res ) => IndexOfId( res.ResourceId );

        /// <summary>
        ///     Get the offset in this list where the resource is stored.
        /// </summary>
        /// <remarks>
        ///     Given a resource ID, use this method to find the position in the list where it is stored.
        /// </remarks>
        public int IndexOfId( int resId )
        {
            lock( this)
            {
                // A binary search over raw IDs is only valid for an ascending ID-only sort,
                // because CompareEntries then orders by ResourceId exactly as integers order. A
                // descending ID sort and every other sort fall back to a linear search. Either
                // path returns a negative number when the ID is absent.
                if( sortSpec != null && sortSpec.IsIdSort() && sortSpec.IsAscending() )
                {
                    return resources.BinarySearch( resId );
                }
                else
                {
                    return resources.IndexOf( resId );
                }
            }
        }

        /// <summary>
        ///     Handler method for when properties are updated
        /// </summary>
        protected virtual void OnResourcePropertyChanged( object sender, PropertyEventArgs ed )
        {
            // Don't start looking through affected properties unless we have some event interest!
            if( IndexChanged != null || sortSpec != null )
            {
                // The event index is passed on as the property ID.
                NotifyPropertyChanged( ed.Resource, ed.Index );
            }
        }

        /// <summary>
        ///     Notifies about a changed property of a resource in this list.
        /// </summary>
        protected void NotifyPropertyChanged( IRecord changed, int pid )
        {
            int index = FindIndex( changed );
            if( index >= 0 )
            {
                MoveResource( changed, index, pid );
            }
        }

        /// <summary>
        ///     Raises the IndexChanged event and moves the resource if it is no longer in sort order
        /// </summary>
        protected void MoveResource( IRecord res, int index, int pid )
        {
            // IndexChanged is raised with the old index, before any reordering happens.
            if( IndexChanged != null)
            {
                IndexChanged( this, new LinkEventArgs( res, index, pid ) );
            }
            if( sortSpec != null)
            {
                int before = 0;
                int after = 0;
                // The resource is only moved when it is out of order with a direct neighbour. For
                // example, with ascending values 3, 5, 9, changing 5 to 10 makes the comparison
                // with 9 positive, so the resource is reinserted at index 2. The first and last
                // entries have only one neighbour to check.
                if( index > 0 )
                {
                    before = sortSpec.CompareEntries( this[ index - 1 ], res );
                }
                if( index < resources.Count - 1 )
                {
                    after = sortSpec.CompareEntries( res, this[ index + 1 ] );
                }
                if( before > 0 || after > 0 )
                {
                    int newIndex;
                    lock( this)
                    {
                        // The resource is taken out before its new slot is computed, so its stale
                        // position cannot mislead the binary search in GetInsertIndex.
                        // ResourceRemoved fires here, and ResourceAdded fires at the new index
                        // below.
                        RaiseResourceRemoved( res, index );
                        newIndex = GetInsertIndex( res );
                        resources.Insert( newIndex, res.ResourceId );
                    }
                    RaiseResourceAdded( res, newIndex );
                }
            }
        }

        /// <summary>
        ///     Get index of the resource within this list.
        /// </summary>
        protected internal virtual int FindIndex( IRecord res ) => IndexOf( res );

        /// <summary>
        ///     Returns whether this list filters resources by its own criteria
        /// </summary>
        protected internal virtual bool IsFiltered() => false;

        /// <summary>
        ///     Raises the IndexChanged event when a link of a resource in this list changes
        /// </summary>
        private void OnLinkChanged( object sender, LinkPairEventArgs ed )
        {
            if( IndexChanged != null)
            {
                // Only the source end of the link is looked up in this list.
                int index = FindIndex( ed.Source );
                if( index >= 0)
                {
                    IndexChanged( this, new LinkEventArgs( ed.Source, index, ed.PropertyId ) );
                }
            }
        }

        /// <summary>
        ///     Returns the number of resources in this list.
        /// </summary>
        public int GetCount() => resources.Count;

        /// <summary>
        ///     Get the resource at the given offset.
        /// </summary>
        public IRecord this[ int offset]
        {
            get{
            try
            {
                // When the store throws a ResourceException, it is reported as a deleted resource,
                // carrying the stored ID.
                return ResourceStore.GetInstance().GetResource( resources.GetAt( offset ) );
            }
            catch( ResourceException)
            {
                throw new DeletedResourceException( "The resource with ID=" + resources.GetAt( offset ) + " has been deleted" );
            }
            }
        }

        /// <summary>
        ///     Get the list of resource IDs in this ResourceList.
        /// </summary>
        /// <remarks>
        ///     This method simply returns the list of resource IDs in the list, which can then be passed
        ///     to other facilities. This is important for operations which are
        ///     made more efficient by doing them to a whole set of resources in one go.
        /// </remarks>
        public ICollection GetResources() => resources;

        /// <summary>
        ///     Get the list of resource IDs in this ResourceList for internal use.
        /// </summary>
        protected internal IntArrayList GetResourceStore() => resources;

        /// <summary>
        ///     Returns whether this list is connected to the global events.
        /// </summary>
        public bool IsInitialized() => initialized;

        /// <summary>
        ///     Dispose method
        /// </summary>
        public virtual void Dispose() => DisposeCore( true );

        /// <summary>
        ///     Dispose method
        /// </summary>
        /// <param name="bDisposing">User calls the dispose or not</param>
        public virtual void DisposeCore( bool bDisposing )
        {
            // Unsubscribing happens only when SubscribeEvents ran. Each line builds a new
            // delegate, and .NET removes a handler whose target and method are equal, so the
            // delegates added earlier are removed.
            if( initialized)
            {
                ResourceStore.GetInstance().ResourceChanged -= new EntityHandler( OnResourcePropertyChanged );
                ResourceStore.GetInstance().ResourceDeleted -= new EventHandler( OnResourceDeleted );
                ResourceStore.GetInstance().LinkAdded -= new ItemEventHandler( OnLinkChanged );
                ResourceStore.GetInstance().LinkDeleted -= new ItemEventHandler( OnLinkChanged );
            }
        }

        /// <summary>
        ///     Returns if any resource in this list has the property with the specified name
        /// </summary>
        public bool AnyHasPropertyNamed( string caption) => AnyHasProperty( ResourceStore.GetInstance().GetPropertyId( caption ) );

        /// <summary>
        ///     Returns if any resource in this list has the property with the specified Id
        /// </summary>
        public virtual bool AnyHasProperty( int id)
        {
            lock( this)
            {
                for( int i = 0 ; i < resources.Count ; i++ )
                {
                    IRecord res = ResourceStore.GetInstance().GetResource( resources.GetAt( i ) );
                    if( res.HasProperty( id))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///     Returns if all resources in this list have the property with the specified name
        /// </summary>
        public bool AllHavePropertyNamed( string caption) => AllHaveProperty( ResourceStore.GetInstance().GetPropertyId( caption ) );

        /// <summary>
        ///     Returns if all resources in this list have the property with the specified Id
        /// </summary>
        public bool AllHaveProperty( int id)
        {
            lock( this)
            {
                // An empty list reports false rather than true.
                if( resources.Count == 0)
                {
                    return false;
                }
                for( int i = 0 ; i < resources.Count ; i++ )
                {
                    IRecord res = ResourceStore.GetInstance().GetResource( resources.GetAt( i ) );
                    if( ! res.HasProperty( id))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        ///     Determine if all the resources in this list are the same type or not
        /// </summary>
        public bool AllNamesMatch( string shortName)
        {
            lock( this)
            {
                // An empty list reports false. Type names compare ignoring case.
                if( GetCount() == 0)
                {
                    return false;
                }
                for( int i = 0 ; i < GetCount() ; i++ )
                {
                    if( String.Compare( this[ i].TypeName, shortName, true ) != 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        ///     Get a property for this Instance of this entry by reference to a column ID.
        /// </summary>
        protected internal virtual object GetPropertyValue( IRecord rep, int pid) => rep.GetProperty( pid );

        /// <summary>
        ///     Returns a string of the property whose name is specified from the instance which corresponds to the number set
        /// </summary>
        public string GetFormattedValue( int numset, string caption) => FormatValue( numset, ResourceStore.GetInstance().GetPropertyId( caption ) );

        /// <summary>
        ///     Returns a string of the property whose PropertyId is specified from the instance which corresponds to the number
        ///     set
        /// </summary>
        public virtual string FormatValue( int numset, int pid)
        {
            IRecord res = this[ numset];
            // Link properties are shown in their text form.
            if( ResourceStore.GetInstance().GetPropertyType( pid ) == ItemKind.Link )
            {
                return res.GetTextProperty( pid );
            }
            else
            {
                object comparable_property_value = GetPropertyValue( res, pid );
                if( comparable_property_value == null)
                {
                    // A missing value is shown as an empty string.
                    return string.Empty;
                }
                if( comparable_property_value is double)
                {
                    // The standard "N" format adds group separators and uses two decimals by
                    // default, so 1234.5 is shown as "1,234.50" under an English culture.
                    return ((double)comparable_property_value).ToString( "N" );
                }
                return comparable_property_value.ToString();
            }
        }

        /// <summary>
        ///     Returns if value exists in the instance property string which corresponds to the number set.
        /// </summary>
        public bool HasValueNamed( int numset, string caption) => HasValue( numset, ResourceStore.GetInstance().GetPropertyId( caption ) );

        /// <summary>
        ///     Returns if value exists in the instance property string which corresponds to the number set.
        /// </summary>
        public bool HasValue( int numset, int pid) => GetPropertyValue( this[ numset], pid ) != null;

        /// <summary>
        ///     Returns the sort criteria.
        /// </summary>
        public string GetSortDescription() => sortSpec == null ? string.Empty : sortSpec.GetDescription();

        /// <summary>
        ///     Returns the PID array of the sort criteria.
        /// </summary>
        public int[] GetSortPropertyIds() => sortSpec == null ? null : sortSpec.GetPropertyIdsCopy();

        /// <summary>
        ///     Returns the direction array of the sort criteria.
        /// </summary>
        public int[] GetSortDirections() => sortSpec == null ? null : sortSpec.GetDirections();

        /// <summary>
        /// This returns null for an unsorted list.
        /// </summary>
        internal IComparer GetComparer() => sortSpec;

        /// <summary>
        ///     Returns if the resources in this list are sorted ascending.
        /// </summary>
        public bool IsSortAscending() => sortSpec == null ? false : sortSpec.IsAscending();

        /// <summary>
        ///     Returns if the given resource is put into this list.
        /// </summary>
        internal bool ContainsResource( IRecord res) => IndexOf( res) >= 0;

        /// <summary>
        ///     Returns if a resource with specified ID is put into this list.
        /// </summary>
        internal bool ContainsId( int resId) => IndexOfId( resId) >= 0;

        /// <summary>
        /// The caller must already hold the lock on this list. When an equal entry is found, its
        /// index is returned, so the new ID goes in front of it. When no equal entry is found, the
        /// complement gives the first larger slot; for example, a result of -3 becomes 2.
        /// </summary>
        private int GetInsertIndex( IRecord res)
        {
            // Note: assumes we're running in a lock already
            if( sortSpec == null )
            {
                // We are not sorted, so just add at the end
                return resources.Count;
            }
            try
            {
                // Use the criteria IComparer to find sorted index
                int index_result = resources.BinarySearch( res.ResourceId, sortSpec );
                if( index_result < 0 )
                {
                    // Not found, but BinarySearch provides a bitwise complement of first larger
                    // invert bitwise again to get back the sort position of 1st item larger
                    return ~index_result;
                }
                else
                {
                    // Found, so return index
                    return index_result;
                }
            }
            catch( InvalidOperationException e)
            {
                // Check if we encountered a deleted resource or invalid resource
                if( e.InnerException != null && e.InnerException is DeletedResourceException)
                {
                    DeletedResourceException fe = (DeletedResourceException)e.InnerException;
                    throw new DeletedResourceException( "Found deleted resource " + fe.ResourceId + " when searching list " + GetKindName() );
                }
                else if( e.InnerException != null && e.InnerException is InvalidResourceIdException)
                {
                    InvalidResourceIdException ie = (InvalidResourceIdException)e.InnerException;
                    throw new InvalidResourceIdException( ie.ResourceId, " Found invalid resource " + ie.ResourceId + " when searching list " + GetKindName() );
                }
                throw;
            }
        }

        /// <summary>
        ///     Implementation of IEnumerable
        /// </summary>
        public IEnumerator GetEnumerator() => new ResourceEnumerator( resources.GetEnumerator() );

        /// <summary>
        ///     Implementation of IEnumerable
        /// </summary>
        private class ResourceEnumerator : IEnumerator
        {
            private IEnumerator reEn;


            /// <summary>
            ///     Create an internal enumerator wrapper
            /// </summary>
            internal ResourceEnumerator( IEnumerator reEn) => this.reEn = reEn;

            /// <summary>
            ///     Reposition enumerator to start
            /// </summary>
            public void Reset() => reEn.Reset();


            /// <summary>
            ///     Returns the current enumerated item
            /// </summary>
            public object Current => ResourceStore.GetInstance().GetResource( (int)reEn.Current );

            /// <summary>
            ///     Advances to the next resource in the list
            /// </summary>
            public bool MoveNext() => reEn.MoveNext();
        }

        /// <summary>
        ///     Set the current sort order search criteria for this list
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         This method takes one or more space delimited property names which should
        ///         be used as a sort order for this list, after which all results operations
        ///         will return the resources back in that order.
        ///         A '-' after a property indicates that the list should be reverse sorted on
        ///         that property.
        ///     </para>
        ///     <para>
        ///         It is also possible to sort a ResourceList "by type", by passing the string
        ///         "Type" (without quotes) to sortBy.
        ///     </para>
        /// </remarks>
        /// <param name="sortBy">The property name which should be used as the sort order for this list</param>
        public void SortAscending( string sortBy) => SortBy( sortBy, true);

        /// <summary>
        ///     Set the current sort order search criteria for this list
        /// </summary>
        /// <param name="sortBy">The property name which should be used as the sort order for this list</param>
        /// <param name="ascending">Ascending or descending sort</param>
        public void SortBy( string sortBy, bool ascending) => ApplySort( new SortSpec( this, sortBy, ascending ) );

        /// <summary>
        ///     Set the current sort order search criteria for this list by specifying an array of properties
        /// </summary>
        public void SortByIds( int[] pids, bool ascending)
        {
            // Every property gets the same direction.
            bool [] ascendings = new bool[ pids.Length];
            for( int i = 0 ; i < pids.Length ; i ++ )
            {
                ascendings[ i] = ascending;
            }
            ApplySort( new SortSpec( this, pids, ascendings ) );
        }

        /// <summary>
        ///     Set the current sort order search criteria for this list by specifying an array of properties and an array of bool
        /// </summary>
        public void SortByIdsWithDirections( int[] pids, bool[] ascendings)
        {
            // The arrays must be the same length, because SortSpec reads one direction per
            // property ID.
            if( pids.Length != ascendings.Length)
            {
                throw new ArgumentException("Property ID count does not match sort direction count" );
            }
            ApplySort( new SortSpec( this, pids, ascendings ) );
        }

        private void ApplySort( SortSpec nSort)
        {
            lock( this)
            {
                ArrayList previous_order = new ArrayList( resources.Count );
                foreach( int res_id in resources)
                {
                    previous_order.Add( ResourceStore.GetInstance().GetResource( res_id));
                }
                sortSpec = nSort;
                try
                {
                    resources.Sort( sortSpec );
                }
                catch( InvalidOperationException e)
                {
                    // Check if we encountered a deleted resource or invalid resource
                    if( e.InnerException != null && e.InnerException is DeletedResourceException)
                    {
                        DeletedResourceException fe = (DeletedResourceException)e.InnerException;
                        throw new DeletedResourceException( "Found deleted resource " + fe.ResourceId + " when sorting list " + GetKindName() );
                    }
                    else if( e.InnerException != null && e.InnerException is InvalidResourceIdException)
                    {
                        InvalidResourceIdException ie = (InvalidResourceIdException)e.InnerException;
                        throw new InvalidResourceIdException( ie.ResourceId, " Found invalid resource " + ie.ResourceId + " when sorting list " + GetKindName() );
                    }
                    throw;
                }
                previous_order.Clear();
            }
        }

        /// <summary>
        ///     Returns a list of the resources contained in this list or in the other one
        /// </summary>
        public IDataTable UnionWith( IDataTable other)
        {
            // A null argument returns this list unchanged. When this list or the other is already
            // a union, that union is extended in place and returned. other must be a ResourceList,
            // or the cast throws.
            if( other == null)
            {
                return this;
            }
            if( this is UnionResourceList2)
            {
                ((UnionResourceList2)this).AddSource( (ResourceList)other );
                return this;
            }
            if( other is UnionResourceList2)
            {
                ((UnionResourceList2)other).AddSource( this );
                return other;
            }
            return new UnionResourceList2( this, (ResourceList)other );
        }

        /// <summary>
        ///     Returns a list of the resources contained in both this list and the other one
        /// </summary>
        public IDataTable IntersectWith( IDataTable other)
        {
            if( other == null)
            {
                return this;
            }
            if( this is IntersectResourceList2)
            {
                ((IntersectResourceList2)this).AddSource( (ResourceList)other );
                return this;
            }
            if( other is IntersectResourceList2)
            {
                ((IntersectResourceList2)other).AddSource( this );
                return other;
            }
            return new IntersectResourceList2( this, (ResourceList)other );
        }

        /// <summary>
        ///     Returns a list of the resources contained in this list but not in the other one
        /// </summary>
        public IDataTable ExceptWith( IDataTable other)
        {
            // A difference always builds a new list. A null argument returns this list unchanged.
            if( other == null)
            {
                return this;
            }
            return new MinusResourceList2( this, (ResourceList)other );
        }

        /// <summary>
        ///     Deletes all resources in this list
        /// </summary>
        public void ReleaseEntries()
        {
            // The loop walks backwards, so remaining indices stay valid if a deletion removes the
            // entry from this list through OnResourceDeleted while the loop runs.
            for( int i = resources.Count - 1 ; i >= 0 ; i-- )
            {
                IRecord res = ResourceStore.GetInstance().GetResource( resources.GetAt( i ) );
                res.Delete();
            }
        }

        /// <summary>
        ///     Returns if both lists are sorted by the same properties in the same directions
        /// </summary>
        internal static bool HaveSameSort( ResourceList listA, ResourceList listB)
        {
            int[] pidsA = listA.GetSortPropertyIds();
            int[] pidsB = listB.GetSortPropertyIds();
            // Unsorted lists never count as having the same sort.
            if( pidsA == null || pidsB == null)
            {
                return false;
            }
            if( pidsA.Length != pidsB.Length)
            {
                return false;
            }
            for( int i = 0 ; i < pidsA.Length ; i ++ )
            {
                if( pidsA[ i] != pidsB[ i])
                {
                    return false;
                }
                if( listA.GetSortDirections()[ i] != listB.GetSortDirections()[ i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///     Get the sort comparison interface
        /// </summary>
        protected class SortSpec : IComparer
        {
            /// <summary>
            /// pidArray, types and sortOrders are parallel arrays of the same length. Each
            /// sortOrders entry is 1 or -1.
            /// </summary>
            private ResourceList ResList;
            private int[] pidArray;
            private ItemKind[] types;
            private int[] sortOrders;

            /// <summary>
            ///     Create a comparison interface by specifying arrays of pids and sort orders
            /// </summary>
            public SortSpec( ResourceList nl, int[] pids, bool[] ascending)
            {
                ResList = nl;
                pidArray = pids;
                types = new ItemKind[ pidArray.Length];
                sortOrders = new int[ pidArray.Length];
                for( int i = 0 ; i < pidArray.Length ; i ++ )
                {
                    types[ i] = getSortType( pidArray[ i]);
                    // ascending must have at least as many entries as pids, or this indexing
                    // throws.
                    sortOrders[ i] = ascending[ i] ? 1 : -1;
                }
            }

            /// <summary>
            ///     Create a comparison interface by specifying a list of pids and sort orders
            /// </summary>
            public SortSpec( ResourceList nl, string items, bool ascending)
            {
                ResList = nl;
                // The string is split on single spaces. Runs of spaces produce empty entries,
                // which the loop below removes; for example, "Name  Size-" becomes "Name" and
                // "Size-".
                ArrayList list = new ArrayList( items.Split( new char[]{ ' ' } ) );

                for( int i = list.Count - 1 ; i >= 0 ; i -- )
                {
                    if( ( (string)list[ i]).Trim() == string.Empty)
                    {
                        list.RemoveAt( i);
                    }
                }
                pidArray = new int[ list.Count];
                types = new ItemKind[ list.Count];
                sortOrders = new int[ list.Count];

                for( int i = 0 ; i < list.Count ; i ++ )
                {
                    string item_name = (string)list[ i];
                    // A trailing '-' flips the direction relative to the ascending argument. With
                    // ascending set to false, "Size-" sorts ascending.
                    if( item_name.EndsWith( "-"))
                    {
                        item_name = item_name.Substring( 0, item_name.Length - 1);
                        sortOrders[ i] = ascending ? -1 : 1;
                    }
                    else
                    {
                        sortOrders[ i] = ascending ? 1 : -1;
                    }
                    // The names Type, DisplayName and ID are matched case-sensitively. They map to
                    // reserved pseudo IDs just below int.MaxValue, which getSortType,
                    // GetDescription and CompareEntries all recognise.
                    if( item_name.Equals("Type") )
                    {
                        pidArray[ i] = int.MaxValue - 1;
                    }
                    else if( item_name.Equals("DisplayName"))
                    {
                        pidArray[ i] = int.MaxValue - 2;
                    }
                    else if( item_name.Equals("ID"))
                    {
                        pidArray[ i] = int.MaxValue - 3;
                    }
                    else
                    {
                        pidArray[ i] = ResourceStore.GetInstance().GetPropertyId( item_name);
                    }
                    types[ i] = getSortType( pidArray[ i]);
                }
            }

            private ItemKind getSortType( int pid)
            {
                // The offset from int.MaxValue - 3 selects the pseudo property: 2 is Type, 1 is
                // DisplayName, and 0 is ID. Any other value is a real property ID.
                switch( pid - (int.MaxValue - 3))
                {
                    case 2:
                        {
                            return ItemKind.Text;
                        }
                    case 1:
                        {
                            return ItemKind.Text;
                        }
                    case 0:
                        {
                            return ItemKind.Integer;
                        }
                    default:
                        {
                            return ResourceStore.GetInstance().GetPropertyType( pid);
                        }
                }
            }

            /// <summary>
            ///     Returns a string of property names to sort this list.
            /// </summary>
            internal string GetDescription()
            {
                string properties_list = string.Empty;
                foreach( int prop_id in pidArray)
                {
                    // The pseudo properties are left out, so a sort by Type alone yields an empty
                    // description.
                    if( prop_id != int.MaxValue - 1 && prop_id != int.MaxValue - 2 && prop_id != int.MaxValue - 3 )
                        {
                            if( properties_list != string.Empty)
                            {
                                properties_list += " ";
                            }
                            properties_list += ResourceStore.GetInstance().GetPropertyName( prop_id);
                        }
                }
                return properties_list;
            }

            /// <summary>
            ///     Returns the PID array of the sort criteria.
            /// </summary>
            internal int[] GetPropertyIdsCopy() => (int[])pidArray.Clone();

            /// <summary>
            ///     Returns the direction array of the sort criteria.
            /// </summary>
            internal int[] GetDirections() => sortOrders;

            /// <summary>
            ///     Returns if the direction of general criteria is ascending or not.
            /// </summary>
            internal bool IsAscending() => sortOrders[ 0] == 1;

            /// <summary>
            ///     Returns if the criteria is relating Id.
            /// </summary>
            internal bool IsIdSort() => pidArray.Length == 1 && pidArray[ 0] == ( int.MaxValue - 3 );

            /// <summary>
            ///     Actual comparison between 2 resources.
            /// </summary>
            public int Compare( object x, object y)
            {
                try
                {
                    // This is a reference check on boxed values. Equal IDs boxed separately go on
                    // to the full comparison.
                    if( x == y)
                    {
                        return 0;
                    }
                    IRecord res1 = ResourceStore.GetInstance().GetResource( (int)x);
                    IRecord res2 = ResourceStore.GetInstance().GetResource( (int)y);
                    // Compare using CompareEntries to avoid repeat resource loads
                    return CompareEntries( res1, res2 );
                }
                catch( Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            ///     Actual comparison between resources.
            /// </summary>
            public int CompareEntries( IRecord x, IRecord y)
            {
                // Criteria are applied in order. The first non-zero result decides the order and
                // is multiplied by that criterion's direction.
                for( int i = 0 ; i < pidArray.Length ; i ++ )
                {
                    int pid = pidArray[ i];
                    // Compare using IComparable ( supporting both double & string )
                    int comparison = 0;
                    if( pid == int.MaxValue - 1 )
                    {
                        // Type names compare case-sensitively, while display names compare
                        // ignoring case.
                        comparison = x.TypeName.CompareTo( y.TypeName );
                    }
                    else if( pid == int.MaxValue - 2 )
                    {
                        comparison = string.Compare( x.DisplayName, y.DisplayName, true );
                    }
                    else if( pid == int.MaxValue - 3 )
                    {
                        // The sign of the ID difference gives the order; for example, 7 against 12
                        // gives -5.
                        comparison = x.ResourceId - y.ResourceId;
                    }
                    else if( types[ i] == ItemKind.Link)
                    {
                        comparison = x.GetTextProperty( pid).CompareTo( y.GetTextProperty( pid) );
                    }
                    else
                    {
                        object propertyX = ResList.GetPropertyValue( x, pid );
                        object propertyY = ResList.GetPropertyValue( y, pid );
                        // When both values are null, the comparison stays 0 and the next criterion
                        // decides.
                        if( propertyX != null || propertyY != null )
                        {
                            comparison = _compare( propertyX, propertyY );
                        }
                    }
                    if( comparison != 0)
                    {
                        return comparison * sortOrders[ i];
                    }
                }
                return 0;
            }

            private int _compare( object inputX, object inputY)
            {
                // A null value sorts before a non-null one in ascending order. Values that are
                // both non-null must be mutually comparable.
                if( inputX != null && inputY == null)
                {
                    return 1;
                }
                if( inputX == null && inputY != null)
                {
                    return -1;
                }
                int int_comparison = ( (IComparable)inputX ).CompareTo( inputY );
                if( int_comparison != 0)
                {
                    return int_comparison;
                }
                return 0;
            }
        }

        /// <summary>
        ///     A debug helper dumper method which formats this ResourceList's contents as
        ///     a string in a fairly compact form.
        /// </summary>
        public override string ToString()
        {
            // Dump into a string builder
            StringBuilder r = new StringBuilder( this.GetKindName() + ": (");
            foreach( int rs in resources)
            {
                r.Append( " " );
                r.Append( rs );
            }
            r.Append( " )" );
            return r.ToString();
        }

        /// <summary>
        ///     Name of this list type, overridden by derived classes.
        /// </summary>
        protected internal virtual string GetKindName() => "ResourceList";
    }
}

namespace AnimationEditor
{
    /// <summary>
    ///     Represents a list holding the single resource specified by the constructor argument.
    /// </summary>
    internal class SingleResourceList : global::App.Data.ResourceList
    {
        /// <summary>
        /// When connected, the base constructor has already subscribed to events before the
        /// resource is added.
        /// </summary>
        internal SingleResourceList( IRecord res, bool connectToEvents) : base( connectToEvents ) => AddResource( res);
    }

    /// <summary>
    ///     An empty resource list
    /// </summary>
    internal class EmptyResourceList : global::App.Data.ResourceList
    {
        // intentionally left empty!
        public EmptyResourceList()
        {
        }
    }
}
namespace App.Caching
{
    /// <summary>
    ///     Represents a restriction which can be placed on a PropertyTemplate
    /// </summary>
    /// <remarks>
    ///     This non-public class provides the functionality related to creating, loading and
    ///     checking instances of objects which represent the rules which can be applied to a PropertyTemplate
    ///     to restrict which Resources can use this Property to create links within the context of that Property.
    /// </remarks>
    internal class LinkRestriction
    {
        private string restText;
        private string restNamespace;
        private int restPropertyId;
        private int restMinOccurs;
        private int restMaxOccurs;

        public LinkRestriction( string text, string namespaceRestriction, int propertyId, int minOccurs, int maxOccurs)
        {
            restText = text;
            restNamespace = namespaceRestriction;
            restPropertyId = propertyId;
            restMinOccurs = minOccurs;
            restMaxOccurs = maxOccurs;
        }

        public LinkRestriction( IRecord restRes)
        {
            // Only resources whose type name is "LinkRestriction" can be loaded.
            if( restRes.TypeName != GetTypeName())
            {
                throw new ResourceException( "Attempt to load link restriction from an inappropriate resource" );
            }
            restText = restRes.GetStringProperty( LinkRestrictions.GetTextPid());
            restNamespace = restRes.GetStringProperty( LinkRestrictions.GetNamespacePid());
            restPropertyId = restRes.GetIntProperty( LinkRestrictions.GetLinkPid());
            restMinOccurs = restRes.GetIntProperty( LinkRestrictions.GetMinOccursPid());
            restMaxOccurs = restRes.GetIntProperty( LinkRestrictions.GetMaxOccursPid());
        }

        public void Save()
        {
            IRecord restRes = ResourceStore.GetInstance().CreateResource( GetTypeName() );
            try
            {
                restRes.SetProperty( LinkRestrictions.GetTextPid(), restText );
                // The namespace property is only written when it is non-null, so a saved
                // restriction without a namespace has no such property.
                if( restNamespace != null)
                {
                    restRes.SetProperty( LinkRestrictions.GetNamespacePid(), restNamespace );
                }
                restRes.SetProperty( LinkRestrictions.GetLinkPid(), restPropertyId );
                restRes.SetProperty( LinkRestrictions.GetMinOccursPid(), restMinOccurs );
                restRes.SetProperty( LinkRestrictions.GetMaxOccursPid(), restMaxOccurs );
            }
            finally
            {
                // The resource is released even when setting a property throws.
                restRes.Release();
            }
        }

        /// <summary>
        ///     Get a hashcode (normally an internal private method)
        /// </summary>
        public override int GetHashCode() => restText.GetHashCode() + restPropertyId;

        /// <summary>
        ///     Returns whether or not the objects are equal (normally an internal private method)
        /// </summary>
        public override bool Equals( object obj)
        {
            if( ! ( obj is LinkRestriction ) )
            {
                return false;
            }
            else
            {
                LinkRestriction other = (LinkRestriction)obj;
                // Equality and the hash use only the type text and the property ID. A HashSet
                // therefore keeps a single restriction per type and property, whatever its
                // namespace or limits. A null restText makes GetHashCode throw.
                return restText == other.restText && restPropertyId == other.restPropertyId;
            }
        }

        public bool IsSatisfiedBy( IRecord res)
        {
            // Only applies to resource of this type
            if( res.TypeName != restText)
            {
                return true;
            }

            IDataTable links = res.GetLinks( (string)null, restPropertyId);
            if( links.GetCount() < restMinOccurs)
            {
                return false;
            }
            // A negative maximum means there is no upper bound. For example, min 1 and max -1
            // requires at least one link.
            if( restMaxOccurs >= 0)
            {
                if( links.GetCount() > restMaxOccurs)
                {
                    return false;
                }
            }
            // If a value has been supplied for namespace, check that it all has that type
            if( restNamespace != null)
            {
                // Search through all links to check that their types meet our requirements
                foreach( IRecord checkRes in (IEnumerable)links)
                {
                    // With a namespace set, every linked resource must have exactly that type
                    // name.
                    if( checkRes.TypeName != restNamespace)
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        ///     Returns the type name of link restriction resources
        /// </summary>
        public static string GetTypeName()
        {
            return "LinkRestriction";
        }

        /// <summary>
        ///     Returns the name of the resource type the restriction applies to
        /// </summary>
        public string GetResourceName()
        {
            return restText;
        }

        /// <summary>
        ///     Returns the ID of the restricted link property
        /// </summary>
        public int GetPropertyId()
        {
            return restPropertyId;
        }
    }


    /// <summary>
    ///     Class to keep id of PropertyTemplate corresponding to specific property.
    /// </summary>
    public class LinkRestrictions
    {
        private LinkRestrictions()
        {
        }

        static int pidText;
        static int pidNamespace;
        static int pidLink;
        static int pidMinOccurs;
        static int pidMaxOccurs;
        static HashMap<string, System.Collections.Generic.HashSet<LinkRestriction>> restricted_properties; // Loaded LinkRestrictions by resource type
        static bool restriction_check = false;

        internal static int GetTextPid()
        {
            return pidText;
        }

        internal static int GetNamespacePid()
        {
            return pidNamespace;
        }

        internal static int GetLinkPid()
        {
            return pidLink;
        }

        internal static int GetMinOccursPid()
        {
            return pidMinOccurs;
        }

        internal static int GetMaxOccursPid()
        {
            return pidMaxOccurs;
        }

        /// <summary>
        ///     Provided so that the backend can check that a resource conforms to the property restrictions
        ///     when it's updated. Throws an exception if it doesn't
        /// </summary>
        public static void ValidateRestrictions( IRecord res)
        {
            // Validation is skipped entirely while restriction_check is false, which is its
            // initial value.
            if( restriction_check )
            {
                System.Collections.Generic.HashSet<LinkRestriction> restrictions = restricted_properties.GetValue( res.TypeName );
                // A type with no loaded restrictions passes.
                if( restrictions != null)
                {
                    foreach( LinkRestriction link_restriction in restrictions)
                    {
                        if( link_restriction.IsSatisfiedBy( res) == false)
                        {
                            throw new ResourceException( "Updated resource doesn't correspond to link restrictions on property " + ResourceStore.GetInstance().GetPropertyName( link_restriction.GetPropertyId()) );
                        }
                    }
                }
            }
        }
        static ResourceStore pm_cacheing = null;
    }
}

namespace AnimationEditor
{
    /// <summary>
    ///     Contains a set of resources which match a value or range of values of 1 property.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         The object constructed here corresponds to all resources (optionally of one type)
    ///         whose property equals a value, lies within a range of values, or is set at all.
    ///     </para>
    /// </remarks>
    internal class SelectResourceList : global::App.Data.ResourceList
    {
        private int pidProperty;
        private int pidType;
        private ItemKind propertyType;
        private object minPropertyValue;
        private object maxPropertyValue;
        private ResourceStore cacheManager;
        private bool isNot = false;

        internal SelectResourceList( ResourceStore cm, string strType, int strProperty, object leftPara, object rightPara, bool connect, bool notFlag) : base( connect )
        {
            cacheManager = cm;
            // Both bounds are swapped when out of order, so minPropertyValue is never greater than
            // maxPropertyValue. For example, 10 and 3 become min 3 and max 10.
            if( leftPara != null && rightPara != null && ( (IComparable)leftPara ).CompareTo( (IComparable)rightPara ) > 0 )
            {
                // Make sure values are in correct ascending order
                minPropertyValue = rightPara;
                maxPropertyValue = leftPara;
            }
            else
            {
                minPropertyValue = leftPara;
                maxPropertyValue = rightPara;
            }
            pidProperty = strProperty;
            propertyType = cacheManager.GetPropertyType( pidProperty );
            // This constructor requires a non-null minimum whose type matches the property type.
            // Only Integer, Text and Date properties are accepted, and any other type throws.
            ValidateParameters();
            intro( strType, connect, notFlag );
        }

        /// <summary>
        /// Without bounds, the list holds every resource that has the property at all, and no type
        /// validation is done.
        /// </summary>
        internal SelectResourceList( ResourceStore cm, string strType, int strProperty, bool connect, bool notFlag) : base( connect )
        {
            cacheManager = cm;
            minPropertyValue = null;
            maxPropertyValue = null;
            pidProperty = strProperty;
            propertyType = cacheManager.GetPropertyType( pidProperty );
            // Construct the list
            intro( strType, connect, notFlag );
        }

        /// <summary>
        ///     Body of the constructor
        /// </summary>
        private void intro( string strType, bool connect, bool notFlag)
        {
            if( strType == null )
            {
                pidType = -1;
            }
            else
            {
                pidType = cacheManager.GetTypeId( strType );
            }
            withIndex();
            isNot = notFlag;
            // Link listeners are only attached in "property is set" mode for link properties.
            // LinkDeleted is not watched when notFlag is set.
            if( connect && minPropertyValue == null && propertyType == ItemKind.Link)
            {
                // Recheck when links are added or deleted since resources might match now
                cacheManager.LinkAdded += new ItemEventHandler( resourceLinkAdded);
                if( !notFlag)
                {
                    cacheManager.LinkDeleted += new ItemEventHandler( resourceLinkDeleted);
                }
            }
        }

        /// <summary>
        ///     Dispose method
        /// </summary>
        public override void Dispose()
        {
            // These conditions mirror those in intro. The base constructor sets the initialized
            // flag exactly when connect is true, so both places must change together.
            if( IsInitialized() && minPropertyValue == null && propertyType == ItemKind.Link)
            {
                cacheManager.LinkAdded -= new ItemEventHandler( resourceLinkAdded);
                if( !isNot)
                {
                    cacheManager.LinkDeleted -= new ItemEventHandler( resourceLinkDeleted);
                }
            }
            base.Dispose();
        }

        private void ValidateParameters()
        {
            bool valid = false;
            switch( propertyType )
            {
                case ItemKind.Integer:
                    valid = minPropertyValue is int && ( maxPropertyValue == null || maxPropertyValue is int );
                    break;
                case ItemKind.Text:
                    valid = minPropertyValue is string && ( maxPropertyValue == null || maxPropertyValue is string );
                    break;
                case ItemKind.Date:
                    valid = minPropertyValue is DateTime && ( maxPropertyValue == null || maxPropertyValue is DateTime );
                    break;
            }
            if( !valid)
            {
                throw new ResourceException( "Property type (" + propertyType + ") does not match select parameter type" );
            }
        }

        /// <summary>
        ///     Find all properties which match constraints and add to list
        /// </summary>
        private void withIndex()
        {
            IItemCollection results = null;
            try
            {
                if( minPropertyValue == null )
                {
                    if( propertyType == ItemKind.Link)
                    {
                        results = cacheManager.QueryProperties( pidProperty );
                        // For undirected links, resources found in the second ID column are added
                        // as well, so both ends of a link are included.
                        addIdResults( results, "Id" );
                        if( ! cacheManager.IsDirectedLink( pidProperty))
                        {
                            addIdResults( results, "Id2" );
                        }
                    }
                    else
                    {
                        results = cacheManager.QueryStringProperties( pidProperty );
                        addIdResults( results, "Id" );
                    }
                }
                else
                {
                    // Simple exact or range value match
                    switch( propertyType )
                    {
                        case ItemKind.Text:
                        {
                            results = cacheManager.QueryStringSearch( pidProperty, (string)minPropertyValue );
                            break;
                        }
                        case ItemKind.Integer:
                        {
                            if( maxPropertyValue == null)
                            {
                                results = cacheManager.QueryIntSearch( pidProperty, (int)minPropertyValue );
                            }
                            else
                            {
                                results = cacheManager.QueryIntSearch( pidProperty, (int)minPropertyValue, (int)maxPropertyValue );
                            }
                            break;
                        }
                        case ItemKind.Date:
                        {
                            if( maxPropertyValue == null)
                            {
                                results = cacheManager.QueryDateTimeSearch( pidProperty, (DateTime)minPropertyValue );
                            }
                            else
                            {
                                results = cacheManager.QueryDateTimeSearch( pidProperty, (DateTime)minPropertyValue, (DateTime)maxPropertyValue );
                            }
                            break;
                        }
                        default:
                        {
                            throw new ResourceException( "Invalid SelectResourceList property type" );
                        }
                    }
                    addIdResults( results, "Id" );
                }
            }
            finally
            {
                // The query results are disposed even when a search throws. The default case
                // throws before any query runs, leaving results null.
                if( results != null)
                {
                    ((IDisposable)results).Dispose();
                }
            }
        }

        private void addIdResults( IItemCollection results, string column)
        {
            for( int i = 0 ; i < ((ICollection)results).Count ; i ++ )
            {
                int id = (int)results[ i].GetValue( column);
                // See if we contain any resource of the specified Type
                if( pidType == -1 || cacheManager.GetResourceTypeId( id ) == pidType)
                {
                    AddResourceById( id );
                }
            }
        }

        /// <summary>
        ///     Work out if a resource matches the criteria with the given value
        /// </summary>
        protected override void OnResourcePropertyChanged( object sender, PropertyEventArgs ed)
        {
            IRecord changed = ed.Resource;
            // Important to only pay attention to resources of the right type!
            if( pidType == -1 || ed.Resource.TypeId == pidType)
            {
                // Get the value of this property on this object
                object thisValue = changed.GetProperty( pidProperty);
                bool match = CheckIfMeetCriteria( thisValue);
                // Also check that this change matters!
                if( ed.Index != - 1 && ed.Index != pidProperty && !match)
                {
                    return;
                }
                int index = base.FindIndex( changed);
                if( match == true)
                {
                    if( index < 0)
                    {
                        // We contain this resource now but didn't before
                        AddResource( changed);
                    }
                    else
                    {
                        // Just need to check the position
                        base.MoveResource( changed, index, ed.Index );
                    }
                }
                else
                {
                    if( index >= 0)
                    {
                        // When isNot is set, a resource that stops matching is repositioned rather
                        // than removed.
                        if( ! isNot)
                        {
                            base.RaiseResourceRemoved( changed, index );
                        }
                        else
                        {
                            base.MoveResource( changed, index, ed.Index );
                        }
                    }
                    // else we never contained this one anyway
                }
            }
        }

        /// <summary>
        ///     Quickly reports the index of the given resource, and finds its index.
        /// </summary>
        protected internal override int FindIndex( IRecord res)
        {
            // When connected and not in isNot mode, a resource whose property type is loaded and
            // fails the criteria is rejected without searching. The record must be a Resource, or
            // the cast throws.
            if( IsInitialized() && ! isNot)
            {
                Resource types = (Resource)res;
                bool hasType = types.IsPropTypeLoaded( propertyType);
                if( hasType && ! CheckIfMeetCriteria( res.GetProperty( pidProperty) ) )
                {
                    return -1;
                }
            }
            return base.FindIndex( res);
        }

        /// <summary>
        ///     Do we listen to change events
        /// </summary>
        protected internal override bool IsFiltered()
        {
            // Only a connected list outside isNot mode reports itself as filtered.
            // UnionResourceList2.FindIndex relies on this report.
            return IsInitialized() && !isNot;
        }

        private bool CheckIfMeetCriteria( object thisValue)
        {
            // A missing value never matches. Without bounds, any non-null value matches.
            if( thisValue == null)
            {
                return false;
            }
            // Ordinary match
            if( minPropertyValue == null)
            {
                return true;
            }
            if( maxPropertyValue == null)
            {
                // With only a minimum given, an exact Equals match is required, so the boxed
                // value's type must match. ValidateParameters enforces this in the bounded
                // constructor.
                return thisValue.Equals( minPropertyValue );
            }
            // The range is inclusive at both ends. With min 3 and max 10, the values 3 and 10
            // match and 11 does not.
            int cmp_lower = ( (IComparable)minPropertyValue ).CompareTo( thisValue );
            int cmp_upper = ( (IComparable)maxPropertyValue ).CompareTo( thisValue );
            return cmp_lower <= 0 && !( cmp_upper < 0 );
        }

        /// <summary>
        ///     Work out whether a resource with an added link now belongs to this ResourceList.
        /// </summary>
        private void resourceLinkAdded( object sender, LinkPairEventArgs ed)
        {
            if( ed.PropertyId == pidProperty)
            {
                if( pidType == -1 || ed.Source.TypeId == pidType)
                {
                    // The containment check stops a second link of the same property from adding
                    // the resource twice.
                    if( !ContainsResource( ed.Source))
                    {
                        AddResource( ed.Source);
                    }
                }
            }
        }

        /// <summary>
        ///     Work out whether a resource with a deleted link no longer belongs to this resource list.
        /// </summary>
        private void resourceLinkDeleted( object sender, LinkPairEventArgs ed)
        {
            if( ed.PropertyId == pidProperty)
            {
                IRecord changed = ed.Source;
                if( pidType == -1 || changed.TypeId == pidType)
                {
                    // A resource leaves the list only once its last link of this property is gone.
                    if( changed.GetLinks( (string)null, pidProperty).GetCount() == 0 && ContainsResource( changed))
                    {
                        UpdateResourceIndex( changed );
                    }
                }
            }
        }

        /// <summary>
        ///     Returns the string which represents this object
        /// </summary>
        protected internal override string GetKindName()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder("SelectResourceList" );
            if( IsInitialized())
            {
                // "L" marks a list connected to events, and "S" marks isNot mode.
                buf.Append("L" );
            }
            if( isNot)
            {
                buf.Append("S" );
            }
            buf.Append( "(" );
            if( pidType != -1)
            {
                buf.Append( cacheManager.GetTypeName( pidType));
                buf.Append( "/" );
            }
            buf.Append( cacheManager.GetPropertyName( pidProperty));
            buf.Append( ":" );
            buf.Append( minPropertyValue == null ? "null" : minPropertyValue.ToString());
            buf.Append( "-" );
            buf.Append( maxPropertyValue == null ? "null" : maxPropertyValue.ToString());
            buf.Append( ")" );
            return buf.ToString();
        }
    }

    /// <summary>
    ///     Represents a list of all resources of a given type.
    /// </summary>
    internal class TypeResourceList2 : global::App.Data.ResourceList
    {
        private int value_id;

        internal TypeResourceList2( string type_nspace_text, bool connectToEvents) : base( connectToEvents )
        {
            value_id = ResourceStore.GetInstance().GetTypeId( type_nspace_text);
            IItemCollection results = ResourceStore.GetInstance().GetTypes( type_nspace_text);
            try
            {
                for( int i = 0 ; i < ((ICollection)results).Count ; i ++ )
                {
                    AddResourceById( (int)results[ i].GetValue( "Id") );
                }
            }
            finally
            {
                ((IDisposable)results).Dispose();
            }
        }

        /// <summary>
        ///     Watch for property changes of resources of our type
        /// </summary>
        protected override void OnResourcePropertyChanged( object sender, PropertyEventArgs ed)
        {
            // we're only interested if the change is about our type
            if( ed.Resource.TypeId == value_id)
            {
                // The base handler may reposition a contained resource first. For event indices -2
                // and -1, a resource of this type that is missing is then added.
                base.OnResourcePropertyChanged( sender, ed);
                // If we weren't contained but now we should be, add
                if( ed.Index == -2 || ed.Index == -1)
                {
                    if( !ContainsResource( ed.Resource))
                    {
                        base.AddResource( ed.Resource );
                    }
                }
            }
        }

        /// <summary>
        ///     Quickly reports the index of the given resource without loading the whole
        ///     thing, and finds its position in the list .
        /// </summary>
        protected internal override int FindIndex( IRecord res)
        {
            // Resources of another type are rejected without a search.
            if( res.TypeId != value_id)
            {
                return -1;
            }
            return base.FindIndex( res);
        }

        /// <summary>
        ///     Do we listen to events
        /// </summary>
        protected internal override bool IsFiltered()
        {
            return true;
        }

        /// <summary>
        ///     Returns the string which represents this object
        /// </summary>
        protected internal override string GetKindName()
        {
            return "TypeResourceList(" + value_id + ")";
        }
    }

    /// <summary>
    ///     Represents a list of all resources in a set of ResourceLists.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         A union of several ResourceLists. The resultant set will contain the resources in any of
    ///         the supplied sets without duplicates.
    ///     </para>
    /// </remarks>
    internal class UnionResourceList2 : global::App.Data.ResourceList
    {
        private global::App.Data.ResourceList[] theLists;

        /// <summary>
        /// The union is connected to global events if either source is.
        /// </summary>
        internal UnionResourceList2( global::App.Data.ResourceList listA, global::App.Data.ResourceList listB) : base( listA.IsInitialized() || listB.IsInitialized() )
        {
            theLists = new global::App.Data.ResourceList[]
            {listA,
            listB};
            // Do the complex part in a lock so we don't lose events between these operations
            using( new LockPair( listA, listB))
            {
                // When both lists share the same sort, their sorted ID lists are merged. Otherwise
                // the union stays unsorted: listA's IDs are appended as they are, without events,
                // and then listB's IDs that are not yet present are appended.
                if( global::App.Data.ResourceList.HaveSameSort( listA, listB))
                {
                    resources = IntArrayList.Merge( listA.GetResourceStore(), listB.GetResourceStore(), listA.GetComparer() );
                    // The union adopts listA's SortSpec instance itself. Later comparisons
                    // therefore call listA's GetPropertyValue through that spec's ResList, not the
                    // union's own override.
                    sortSpec = (SortSpec)listA.GetComparer();
                }
                else
                {
                    AddResources( listA.GetResources());
                    AddFromList( listB);
                }
            }

            foreach( IDataTable subList in theLists)
            {
                // Handlers are attached only after the initial fill, so filling the union raises
                // nothing from the sources.
                subList.AddResourceAdded( new TileHandler( ChangedHandler ) );
                subList.AddResourceRemoved( new TileHandler( RemovedHandler ) );
            }
        }

        /// <summary>
        ///     Overridden Dispose method
        /// </summary>
        /// <param name="bDisposing">User calls the dispose or not</param>
        public override void DisposeCore( bool bDisposing)
        {
            // The union disposes every source list when disposed, so the sources must not be
            // disposed separately or used afterwards.
            if( bDisposing)
            {
                foreach( IDataTable subList in theLists)
                {
                    ((IDisposable)subList).Dispose();
                }
            }
            base.DisposeCore( bDisposing);
        }

        /// <summary>
        ///     Add another list to the union
        /// </summary>
        internal void AddSource( global::App.Data.ResourceList additionalList)
        {
            global::App.Data.ResourceList[] NewbarList = new global::App.Data.ResourceList[ theLists.Length + 1];
            Array.Copy( theLists, 0, NewbarList, 0, theLists.Length);
            NewbarList[ theLists.Length] = additionalList;
            theLists = NewbarList;

            // After a merge, the union keeps its existing sort spec, which HaveSameSort has just
            // shown to match the added list.
            using( new LockPair( this, additionalList))
            {
                // If both lists are sorted the same way, merge them directly
                if( global::App.Data.ResourceList.HaveSameSort( this, additionalList) )
                {
                    resources = IntArrayList.Merge( resources, additionalList.GetResourceStore(), GetComparer() );
                }
                else
                {
                    AddFromList( additionalList );
                }
                // Now bind to any changes in the new list
                additionalList.ResourceAdded += new TileHandler( ChangedHandler );
                additionalList.ResourceRemoved += new TileHandler( RemovedHandler );
                // Now check for properties when added
                if( additionalList.IsInitialized() && ! IsInitialized() )
                {
                    SubscribeEvents();
                }
            }
        }

        private void AddFromList( global::App.Data.ResourceList theList)
        {
            // Update ourselves with the resources from the other set (without adding twice)
            for( int i = 0 ; i < theList.GetCount() ; i ++ )
            {
                // The ContainsId check keeps each ID in the union only once. AddResourceById
                // raises ResourceAdded for each ID it adds.
                if( ! ContainsId( theList.GetResourceStore().GetAt( i)))
                {
                    base.AddResourceById( theList.GetResourceStore().GetAt( i));
                }
            }
        }

        private void ChangedHandler( object sender, ResourceIdEventArgs ed)
        {
            // Another source may already have contributed this resource, so it is only added when
            // absent.
            if( !ContainsResource( ed.Resource ) )
            {
                base.AddResource( ed.Resource );
            }
        }

        private void RemovedHandler( object sender, ResourceIdEventArgs ed)
        {
            IDataTable notifier = (IDataTable)sender;
            // The notifying source is skipped because it still holds the resource while its
            // ResourceRemoved event runs. Its ID is only removed after the handlers return.
            for( int i = 0 ; i < theLists.Length ; i ++ )
            {
                global::App.Data.ResourceList aList = theLists[ i];
                if( aList == notifier)
                {
                    continue;
                }
                // Check if the resource is in one of them
                // If it is, do nothing
                if( aList.ContainsResource( ed.Resource ) )
                {
                    return;
                }
            }
            // Remove the resource, since no other set contains it
            base.UpdateResourceIndex( ed.Resource );
        }

        /// <summary>
        ///     Quickly reports the offset of the given resource without loading the whole
        ///     thing, and finds its offset in this list.
        /// </summary>
        protected internal override int FindIndex( IRecord res)
        {
            // Search all lists
            int notVoteYes = 0;
            for( int i = 0 ; i < theLists.Length ; i ++ )
            {
                global::App.Data.ResourceList aList = theLists[ i];
                // Only a filtered source can reject a resource. An unfiltered source always counts
                // as a possible holder. For example, with three sources where two are filtered and
                // reject the resource, the count is 2 and not 3, so the full search still runs.
                if( aList.IsFiltered() && aList.FindIndex( res) == -1)
                {
                    notVoteYes ++;
                }
            }
            // if none of them can accept it, the result can't either
            if( notVoteYes == theLists.Length)
            {
                return -1;
            }
            return base.FindIndex( res);
        }

        /// <summary>
        ///     Do we listen to events?
        /// </summary>
        protected internal override bool IsFiltered()
        {
            // The union is filtered only when every source is filtered. One unfiltered source
            // means the union cannot reject resources quickly.
            for( int i = 0 ; i < theLists.Length ; i ++ )
            {
                if(! theLists[ i].IsFiltered () )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///     Returns the string which represents this object
        /// </summary>
        protected internal override string GetKindName()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder("UnionResourceList( " );
            foreach( global::App.Data.ResourceList list in theLists)
            {
                buf.Append( list.GetKindName() );
                buf.Append( " " );
            }
            buf.Append( ")" );
            return buf.ToString();
        }
    }
}
