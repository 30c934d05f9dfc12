/*
 * Declares the contracts of a record store. IDataStore registers property and link types and hands
 * out IRecord objects and IDataTable result lists. IRecord reads and writes typed properties and
 * links on one record, and IDataTable sorts, combines and formats a list of records. Many members
 * come in both an int property id form and a string name form, and GetPropertyId and
 * GetPropertyName map between the two. The enums give value kinds, link masks, property flags and
 * reserved error codes, and the delegates type the notifications that tables and the store
 * subscribe through Add/Remove handler pairs.
 */
using System;
using System.Collections;
using System.IO;
using App.Data;

namespace App.Caching
{
    //=========================================
    //				IEntityResolver
    //=========================================
    internal interface IEntityResolver
    {
        DataNode Resolve(object key);
        DataNode Resolve();
    }

    /// <summary>
    /// Kind of value a property type holds, passed to RegisterPropertyType and returned by
    /// GetPropertyKind. The numbers 0 to 7 are written out, so a stored numeric kind keeps its
    /// meaning even if the members are reordered.
    /// </summary>
    public enum ItemKind
    {
        Integer = 0,
        Text = 1,
        Date = 2,
        Link = 3,
        Blob = 4,
        Real = 5,
        LongText = 6,
        Flag = 7,
    }

    /// <summary>
    /// Options for a link type, taken by RegisterLinkType and returned by GetLinkMask. Each member
    /// is a distinct bit, so options combine with bitwise OR; for example Directed | Hidden = 5,
    /// and None (0) means no option is set.
    /// </summary>
    public enum ValueMask
    {
        None = 0,
        Directed = 1,
        Internal = 2,
        Hidden = 4,
    }

    /// <summary>
    /// Exposes a count together with an enumerator made through CreateEnumerator, rather than
    /// implementing IEnumerable; IRecord.Properties is of this type.
    /// </summary>
    public interface IIndexedEnumerable
    {
        int Count { get; }
        IEnumerator CreateEnumerator();
    }

    /// <summary>
    /// Codes placed just below int.MaxValue (2147483647): Unknown is MaxValue - 1, NotFound is
    /// MaxValue - 2 and Deleted is MaxValue - 3, far from zero and from small positive values.
    /// </summary>
    public enum ErrorCode
    {
        Unknown = 2147483646,
        NotFound = 2147483645,
        Deleted = 2147483644,
    }

    //=========================================
    //				IDataTable
    //=========================================
    public interface IDataTable : IDisposable, IEnumerable
    {
        /// <summary>
        /// List of records returned by IDataStore queries and by IRecord link lookups. DisposeCore
        /// has the shape of the worker method in the standard dispose pattern and is separate from
        /// IDisposable.Dispose.
        /// </summary>
        void DisposeCore(bool disposing);
        int GetCount();
        IRecord this[int index] { get; }
        ICollection GetResources();
        /// <summary>
        /// IndexOf maps a record back to its position and IndexOfId does the same from a resource
        /// id, giving the list position that the index-based value methods below expect.
        /// </summary>
        int IndexOf(IRecord record);
        int IndexOfId(int id);
        string GetSortDescription();
        /// <summary>
        /// GetSortDirections returns ints while SortByIdsWithDirections takes bools, so a read sort
        /// cannot be passed straight back without conversion.
        /// </summary>
        int[] GetSortPropertyIds();
        int[] GetSortDirections();
        bool IsSortAscending();
        IDataTable UnionWith(IDataTable other);
        IDataTable IntersectWith(IDataTable other);
        IDataTable ExceptWith(IDataTable other);
        /// <summary>
        /// The Any methods ask whether at least one record has the property and the All methods
        /// whether every record does, each in a name overload and an id overload.
        /// </summary>
        bool AnyHasPropertyNamed(string name);
        bool AnyHasProperty(int propertyId);
        bool AllHavePropertyNamed(string name);
        bool AllHaveProperty(int propertyId);
        bool AllNamesMatch(string name);
        /// <summary>
        /// The index here is a position in this list, not a resource id; use IndexOfId first when
        /// only the id is known.
        /// </summary>
        string GetFormattedValue(int index, string propertyName);
        string FormatValue(int index, int propertyId);
        bool HasValueNamed(int index, string propertyName);
        bool HasValue(int index, int propertyId);
        /// <summary>
        /// Sorting takes one property name (ascending, or in a chosen direction), several ids in
        /// one shared direction, or several ids each paired with the bool at the same position in
        /// directions.
        /// </summary>
        void SortAscending(string propertyName);
        void SortBy(string propertyName, bool ascending);
        void SortByIds(int[] propertyIds, bool ascending);
        void SortByIdsWithDirections(int[] propertyIds, bool[] directions);
        void ReleaseEntries();
        /// <summary>
        /// Each Add has a matching Remove that takes the same handler, so a subscriber has to keep
        /// its delegate in order to unsubscribe later.
        /// </summary>
        void AddResourceAdded(TileHandler handler);
        void RemoveResourceAdded(TileHandler handler);
        void AddResourceRemoved(TileHandler handler);
        void RemoveResourceRemoved(TileHandler handler);
        void AddIndexChanged(IndexHandler handler);
        void RemoveIndexChanged(IndexHandler handler);
    }

    /// <summary>
    /// The delegates follow the (sender, args) shape; IndexHandler is the type
    /// IDataTable.AddIndexChanged takes, and ItemEventHandler is the type the IDataStore link
    /// events take.
    /// </summary>
    public delegate void EntityHandler(object sender, PropertyEventArgs args);
    public delegate void IndexHandler(object sender, LinkEventArgs args);
    public delegate void ItemEventHandler(object sender, LinkPairEventArgs args);

    public interface IReadyCheck
    {
        bool IsReady();
    }

    public interface IEntityListener
    {
        void entityAdded(Entity entity);
        void entityRemoved(Entity entity);
    }

    /// <summary>
    /// Per-property flags given to RegisterPropertyType and read back through GetPropertyFlags.
    /// Each value is its own bit, so for example Unique | ReadOnly = 18, and a single flag is
    /// tested by masking with it.
    /// </summary>
    public enum ToggleFlags
    {
        None = 0,
        Internal = 1,
        Unique = 2,
        Hidden = 4,
        NoSerialize = 8,
        ReadOnly = 16,
        CascadeDelete = 32,
    }

    //=========================================
    //				IDataStore
    //=========================================
    public interface IDataStore
    {
        /// <summary>
        /// Registration returns the new int id. RegisterPropertyTypes registers many names with one
        /// shared kind and returns nothing, so those ids must be fetched afterwards with
        /// GetPropertyId.
        /// </summary>
        int RegisterPropertyType(string name, ItemKind kind);
        int RegisterPropertyType(string name, ItemKind kind, ToggleFlags flags);
        void RegisterPropertyTypes(string[] names, ItemKind kind);
        int RegisterLinkType(string name, string displayName);
        int RegisterLinkType(string name, string displayName, ValueMask mask);
        void SetDisplayName(string name, string displayName);
        string GetDisplayName(string name);
        ValueMask GetLinkMask(string name);
        /// <summary>
        /// A new record comes from NewResource, NewTransientResource or BeginNewResource;
        /// LoadResource fetches an existing one by id and DeleteResource removes one by id.
        /// </summary>
        void DeleteResource(int id);
        IRecord NewResource(string type);
        IRecord NewTransientResource(string type);
        IRecord BeginNewResource(string type);
        IRecord LoadResource(int id);
        /// <summary>
        /// Each of the three Find families comes in plain, Live and Exact variants, and each
        /// variant has an int id overload and a string name overload, so a change to one family's
        /// behaviour has six methods to keep in step. GetAllResources has only plain and Live
        /// forms.
        /// </summary>
        IDataTable FindResources(string type, int propertyId, object value);
        IDataTable FindResources(string type, string propertyName, object value);
        IDataTable FindResourcesLive(string type, int propertyId, object value);
        IDataTable FindResourcesLive(string type, string propertyName, object value);
        IDataTable FindResourcesExact(string type, int propertyId, object value);
        IDataTable FindResourcesExact(string type, string propertyName, object value);
        IDataTable FindResourcesInRange(string type, int propertyId, object from, object to);
        IDataTable FindResourcesInRange(string type, string propertyName, object from, object to);
        IDataTable FindResourcesInRangeLive(string type, int propertyId, object from, object to);
        IDataTable FindResourcesInRangeLive(string type, string propertyName, object from, object to);
        IDataTable FindResourcesInRangeExact(string type, int propertyId, object from, object to);
        IDataTable FindResourcesInRangeExact(string type, string propertyName, object from, object to);
        IDataTable FindWithProperty(string type, int propertyId);
        IDataTable FindWithProperty(string type, string propertyName);
        IDataTable FindWithPropertyLive(string type, int propertyId);
        IDataTable FindWithPropertyLive(string type, string propertyName);
        IDataTable FindWithPropertyExact(string type, int propertyId);
        IDataTable FindWithPropertyExact(string type, string propertyName);
        IDataTable GetAllResources(string type);
        IDataTable GetAllResourcesLive(string type);
        IDataTable EmptyList { get; }
        /// <summary>
        /// FindUniqueResource returns one IRecord rather than a list; MarkUnique and UnmarkUnique
        /// take the same pair of type and property id.
        /// </summary>
        IRecord FindUniqueResource(string type, int propertyId, object value);
        IRecord FindUniqueResource(string type, string propertyName, object value);
        int GetPropertyId(string name);
        string GetPropertyName(int id);
        ToggleFlags GetPropertyFlags(int id);
        ItemKind GetPropertyKind(int id);
        ItemKind GetPropertyKind(string name);
        void MarkUnique(string type, int propertyId);
        void UnmarkUnique(string type, int propertyId);
        bool IsOpen();
        bool AreTypesRegistered(string[] names);
        bool ArePropertiesRegistered(string[] names);
        void RegisterRestriction(string type, int propertyId, string targetType, int minCount, int maxCount);
        void RenamePropertyType(int id, string name);
        void RenamePropertyType(int id, string name, string displayName);
        string GetPropertyDisplayName(int id);
        void AddLinkAdded(ItemEventHandler handler);
        void RemoveLinkAdded(ItemEventHandler handler);
        void AddLinkRemoved(ItemEventHandler handler);
        void RemoveLinkRemoved(ItemEventHandler handler);
    }

    //=========================================
    //				IRecord
    //=========================================
    public interface IRecord
    {
        /// <summary>
        /// ResourceId and TypeId are the numeric identities of the record; most accessors below
        /// come in a name overload and an id overload.
        /// </summary>
        int ResourceId { get; }
        string TypeName { get; }
        int TypeId { get; }
        string DisplayName { get; set; }
        IIndexedEnumerable Properties { get; }
        /// <summary>
        /// SetProperty takes object, while the getters below are typed per kind of value.
        /// </summary>
        void SetProperty(string name, object value);
        void SetProperty(int propertyId, object value);
        void RemoveProperty(string name);
        void RemoveProperty(int propertyId);
        /// <summary>
        /// Link edits name a link property and a target record; ContainsLink tests for that same
        /// pair.
        /// </summary>
        void AddLink(string name, IRecord target);
        void AddLink(int propertyId, IRecord target);
        void RemoveLink(string name, IRecord target);
        void RemoveLink(int propertyId, IRecord target);
        object GetProperty(int propertyId);
        object GetProperty(string name);
        string GetStringProperty(string name);
        string GetStringProperty(int propertyId);
        int GetIntProperty(string name);
        int GetIntProperty(int propertyId);
        DateTime GetDateProperty(string name);
        DateTime GetDateProperty(int propertyId);
        double GetDoubleProperty(string name);
        double GetDoubleProperty(int propertyId);
        Stream GetBlobProperty(string name);
        Stream GetBlobProperty(int propertyId);
        IRecord GetLinkProperty(string name);
        IRecord GetLinkProperty(int propertyId);
        string GetTextProperty(string name);
        string GetTextProperty(int propertyId);
        /// <summary>
        /// Link queries take a record type and a link property in six forms: plain, inverse,
        /// directed, inverse directed, reverse directed and inverse reverse directed, each with a
        /// name and an id overload. GetOutgoingLinks and GetIncomingLinks take neither argument.
        /// </summary>
        IDataTable GetLinks(string type, string name);
        IDataTable GetLinks(string type, int propertyId);
        IDataTable GetInverseLinks(string type, string name);
        IDataTable GetInverseLinks(string type, int propertyId);
        IDataTable GetDirectedLinks(string type, string name);
        IDataTable GetDirectedLinks(string type, int propertyId);
        IDataTable GetInverseDirectedLinks(string type, string name);
        IDataTable GetInverseDirectedLinks(string type, int propertyId);
        IDataTable GetReverseDirectedLinks(string type, string name);
        IDataTable GetReverseDirectedLinks(string type, int propertyId);
        IDataTable GetInverseReverseDirectedLinks(string type, string name);
        IDataTable GetInverseReverseDirectedLinks(string type, int propertyId);
        /// <summary>
        /// Returns an untyped ArrayList, so its elements have to be cast by the caller.
        /// </summary>
        ArrayList GetLinkPropertyIds();
        bool HasProperty(string name);
        bool HasProperty(int propertyId);
        bool ContainsLink(string name, IRecord target);
        bool ContainsLink(int propertyId, IRecord target);
        void Delete();
        void Save();
        void Release();
        IDataTable GetOutgoingLinks();
        IDataTable GetIncomingLinks();
    }

    /// <summary>
    /// Read-only view of one property value, carrying its name, numeric id, ItemKind and boxed
    /// value.
    /// </summary>
    public interface IValueEntry
    {
        string Name { get; }
        int Id { get; }
        ItemKind Type { get; }
        object Value { get; }
    }

    /// <summary>
    /// These three delegates share the (sender, args) shape with different argument types;
    /// TileHandler is the type that IDataTable's resource-added and resource-removed subscriptions
    /// take.
    /// </summary>
    public delegate void GroupHandler(object sender, ResourceEventArgs args);
    public delegate void TileHandler(object sender, ResourceIdEventArgs args);
    public delegate void SlotHandler(object sender, LinkValueEventArgs args);
}
