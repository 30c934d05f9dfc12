/*
 * Represents one stored resource as a lazily filled cache of its properties and links, with
 * ResourceStore supplying IDs, types, persistence and events. Non-link values load per ItemKind on
 * first use, tracked in a bit mask; each link property is a sorted list of linked IDs, with
 * directed links kept under the property ID on the source and its negation on the target. Changes
 * reach the cache under a lock on the affected resource, and reach the store only when the
 * resource is not loading. A loading resource flushes its cache on its last Release, and Delete
 * disconnects links and cascades along flagged properties.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

using App.Caching;
using App.Collections;
using AnimationEditor;
using AppGlobals;

namespace App.Data
{
    /// <summary>A resource in the client API.</summary>
    public class Resource : IRecord
    {
        /// <summary>
        /// The resource's ID; -1 marks a deleted resource, and most mutators and loaders throw
        /// DeletedResourceException once it is set.
        /// </summary>
        private int _id;
        /// <summary>
        /// Held as a short: the constructors cast to short, so type IDs must fit in that range, and
        /// the cast wraps larger ones.
        /// </summary>
        private short _type;
        /// <summary>
        /// One bit per ItemKind, at position (int)kind, set once that kind's stored values have
        /// been read into _propHT; IsPropTypeLoaded tests it.
        /// </summary>
        private byte _loadedKindFlags;
        /// <summary>
        /// Keyed by property ID: non-link properties map to their values, link properties to an
        /// ascending IntArrayList of linked resource IDs, and negative keys hold the incoming side
        /// of directed links. The link code removes a list when its last ID goes, so a list that is
        /// found holds at least one ID.
        /// </summary>
        private IntHashTable _propHT;
        /// <summary>
        /// Cached display name; null means it is rebuilt on the next read. Property and link
        /// changes reset it.
        /// </summary>
        private string _displayName;
        /// <summary>
        /// Initial size given to each IntHashTable created for _propHT.
        /// </summary>
        private const int HashSize = 11;

        /// <summary>Constructor, takes the ID and the type ID of the resource.</summary>
        internal Resource(int id, int type)
        {
            _id = id;
            _type = (short) type;
            _propHT = new IntHashTable (HashSize);
            // Every bit in the byte is set, so the lazy loaders treat all kinds as already loaded
            // and a new resource starts from the empty table without reading the store.
            _loadedKindFlags = 0xFF;
        }

        /// <summary>Constructor, takes the ID of the resource and looks up its type.</summary>
        internal Resource(int resId) 
        {
            // Leaves _propHT null and every kind bit clear; EnsurePropTypeLoaded and LoadLinks
            // create the table and fill it from the store on first access.
            _id = resId;
            _type = (short) ResourceStore.GetInstance().GetResourceTypeId (_id);
        }

        /// <summary>Returns the ID of the resource.</summary>
        public int ResourceId
        {
            get { return _id; }
        }

        /// <summary>Returns the type of the resource.</summary>
        public string TypeName
        {
            get { return ResourceStore.GetInstance().GetTypeName(_type); }
        }

        /// <summary>Returns the type ID of the resource.</summary>
        public int TypeId
        {
            get { return _type; }
        }

        /// <summary>
        /// Returns the value of the <c>_DisplayName</c> property or, if not set,
        /// macros expanded from the type's display name template.
        /// Assigning stores the value in the <c>_DisplayName</c> property.
        /// </summary> 
        public string DisplayName
        {
            get
            {
                // Built on the first read and then served from the cache until a change resets it
                // to null.
                if (_displayName == null)
                    BuildDisplayName();

                return _displayName;
            }
            set
            {
                // Stored as the _DisplayName property, which BuildDisplayName prefers over the
                // template. Because that property is read as text, assigning null stores nothing
                // (SetProperty ignores null for non-link kinds) and only clears the cache.
                SetProperty ("_DisplayName", value);
                _displayName = value;
            }
        }

        internal bool IsLoading
        {
            // True while the store reports this ID as loading. During that time changes stay in
            // the cache, and FlushToStore writes them out on the final Release.
            get { return ResourceStore.GetInstance().IsLoading(_id); }
        }

        private void BuildDisplayName()
        {
            // An explicit _DisplayName value wins over the type's template.
            string val = GetStringProperty ("_DisplayName");
            if (val != null) {
                _displayName = val;
                return;
            }

            string template = ResourceStore.GetInstance().GetDisplayNameTemplate(_type);
            // Starts empty so that ExpandTemplate can append to it; a missing or empty template
            // leaves the name empty.
            _displayName = String.Empty;

            // Alternatives separated by '|' are tried left to right until one names a property the
            // resource has. An alternative that expands nothing leaves _displayName empty, because
            // literals are only appended after some text exists, so the next alternative starts
            // clean.
            if (template != null && template != String.Empty)	
                if (template.IndexOf('|') >= 0) {
                    string[] parts = template.Split('|');
                    for (int i = 0; i < parts.Length; ++i)
                        if (ExpandTemplate(parts[i]))	// macros expanded
                            break;
                }
                else
                    ExpandTemplate(template);
        }

        // Returns true if something from the template is expanded.
        private bool ExpandTemplate(string template) 
        {
            // Scans the template once. Each run of letters and digits names a property whose text
            // replaces it if present, spaces only request one separator, and any other character
            // is copied. Example: 'Name (Size)' with Name = 'Foo' and no Size gives 'Foo ()' and
            // returns true.
            int iPart = 0;
            bool needSpace = false;
            bool expanded = false;

            while (iPart < template.Length) 
            {
                if (Char.IsLetterOrDigit(template, iPart)) 
                {
                    int start = iPart;
                    iPart++;
                    while (iPart < template.Length 
                           && Char.IsLetterOrDigit(template, iPart))
                        iPart++;

                    string macro = template.Substring (start, iPart-start);
                    int ptyId = ResourceStore.GetInstance().GetPropertyId (macro);
                    // Passing forwardOnly as true ignores the incoming side of directed links. A
                    // present property sets expanded even when its text is empty, and that ends
                    // the search through '|' alternatives.
                    if (HasPropertyCore (ptyId, true)) {
                        expanded = true;
                        string expansion = GetTextProperty (ptyId);

                        if (expansion.Length > 0) {
                            if (_displayName != String.Empty && needSpace)
                                _displayName += " ";
                            _displayName += expansion;
                        }
                    }
                    // Reset after every macro, even a missing one, so a space before a missing
                    // macro is not carried over to the following text.
                    needSpace = false;
                }
                else if (template[iPart] == ' ') {
                    needSpace = true;
                    iPart++;
                }
                else {
                    // Literals that come before any expanded text are dropped, so a leading
                    // punctuation mark or a separator after a missing first macro leaves no stray
                    // symbol.
                    if (_displayName != String.Empty) 
                    {
                        if (needSpace)
                            _displayName += " ";
                        _displayName += template[iPart];
                    }
                    iPart++;
                    needSpace = false;
                }
            }

            return expanded;
        }

        /// <summary>
        /// Returns the display name of the resource.
        /// </summary>
        public override string ToString () 
        {
            return DisplayName;
        }

        /// <summary>
        /// Returns an enumerable collection of the properties associated with the 
        /// resource.        
        /// </summary>
        public IIndexedEnumerable Properties
        {
            get
            {
                // Only non-link kinds are loaded here, so link lists appear in the collection only
                // if links were loaded earlier.
                LoadAllProperties();	// make sure all properties cached

                return new PropertyCollection (this);
            }
        }

        internal bool IsPropTypeLoaded (ItemKind type) 
        {
            // Checks the bit at position (int)type, which EnsurePropTypeLoaded sets after reading
            // that kind from the store.
            return ((_loadedKindFlags & (1 << (int) type)) != 0);
        }

        /// <summary>
        ///  Assigns an Integer, String, Date, Double, Stream or Resource
        ///  object as a property value.
        ///  </summary>
        /// <param name ="prop">Name of the property.</param>
        /// <param name ="propValue">Property value.</param>
        public void SetProperty(string prop, object propValue)
        {
            int ptyId = ResourceStore.GetInstance().GetPropertyId(prop);
            SetProperty(ptyId, propValue);
        }

        /// <summary>
        /// Assigns the specified property value to the resource.
        /// </summary>
        /// <param name="ptyId">ID of the property</param>
        /// <param name="val">Property value</param>
        public void SetProperty(int ptyId, object val)
        {
            // Null skips validation. For a link property it clears the link in SetLinkProperty;
            // for any other kind it is ignored below, so RemoveProperty is the only way to
            // unassign a value.
            if (val != null)
                ValidatePropertyValue (ptyId, val);

            ItemKind reqType = ResourceStore.GetInstance().GetPropertyType (ptyId);
            if (reqType == ItemKind.Link) {
                SetLinkProperty (ptyId, (IRecord) val);
                return;
            }

            lock (this) 
            {
                if (val == null)
                    return;

                // Checked inside the lock, the same lock DeleteLocal holds while it sets _id to
                // -1, so a delete cannot interleave with the update.
                if (_id == -1)
                    throw new DeletedResourceException();

                // The stored values of this kind are loaded first, so oldVal reflects the store
                // rather than an empty cache and the insert-or-update choice below is correct.
                EnsurePropTypeLoaded (reqType);

                bool firstTime = false;
                object oldVal = _propHT.GetItem(ptyId);

                // No previous value leads to a store insert. An equal value returns early, with no
                // store write and no event.
                if (oldVal == null)
                    firstTime = true;
                else if (oldVal.Equals (val))
                    return;

                _propHT.SetItem(ptyId, val);

                // While loading, only the cache changes; FlushToStore inserts everything later.
                if (!IsLoading) 
                {
                    if (firstTime)
                        ResourceStore.GetInstance().InsertProperty (this, ptyId, val);
                    else {
                        // The replaced blob stream is closed here unless it is already closed.
                        if (reqType == ItemKind.Blob) {
                            Stream s = (Stream) oldVal;
                            if (!IsStreamClosed(s))
                                s.Close();
                        }
                        ResourceStore.GetInstance().UpdateProperty (this, ptyId, val);
                    }
                }
            }

            // Raised after the lock is released, and only when a value was stored or replaced.
            ResourceStore.GetInstance().RaisePropertyChanged ((IRecord) this, ptyId);
            _displayName = null;
        }

        private void ValidatePropertyValue(int ptyId, object propValue) 
        {
            // Requires the exact CLR type for each kind: Int32, string (for both Text and
            // LongText), DateTime, Double, Stream or IRecord. Any other kind throws. Rows loaded
            // from the store are checked with the same rules.
            ItemKind ptyType = ResourceStore.GetInstance().GetPropertyType (ptyId);
            switch (ptyType) 
            {
            case ItemKind.Integer:
                if (! (propValue is System.Int32))
                    throw new ResourceException ("Integer properties must have Int32 values");
                break;
            case ItemKind.Text:
            case ItemKind.LongText:
                if (! (propValue is System.String))
                    throw new ResourceException ("String properties must have string values");
                break;
            case ItemKind.Date:
                if (! (propValue is DateTime))
                    throw new ResourceException ("Date properties must have DateTime values");
                break;
            case ItemKind.Real:
                if (! (propValue is System.Double))
                    throw new ResourceException ("Double properties must have Double values");
                break;
            case ItemKind.Blob:
                if (! (propValue is System.IO.Stream))
                    throw new ResourceException ("Blob properties must have Stream values");
                break;
            case ItemKind.Link:
                if (! (propValue is IRecord))
                    throw new ResourceException ("Link properties must have IResource values");
                break;
            default:
                throw new ResourceException("Invalid property type " + ptyType);
            }
        }

        private void SetLinkProperty (int ptyId, IRecord propValue) 
        {
            // Makes the property hold at most one target. A null value removes every forward link;
            // otherwise only the link to propValue survives, and it is added if missing.
            bool linkAlreadyExists = false;
            lock (this) 
            {
                if (_id == -1)
                    throw new DeletedResourceException();

                if (! IsPropTypeLoaded(ItemKind.Link))
                    LoadLinks();

                // For a directed property, a link from propValue to this resource, held under
                // -ptyId, is removed first through RemoveLink. The loop breaks at once because
                // that call changes the list being enumerated.
                if (ResourceStore.GetInstance().IsDirectedLink (ptyId)) { // directed link property
                    IntArrayList lc = GetLinkList (-ptyId);
                    if (lc != null) {
                        foreach (int resId in lc)
                            if (propValue != null && resId == propValue.ResourceId) {
                                RemoveLink (-ptyId, ResourceStore.GetInstance().GetResource (resId));
                                break;
                            }
                    }
                }

                IntArrayList fwd = GetLinkList (ptyId);

                if (fwd != null) {
                    // Walks backwards because RemoveLink deletes from this same list, and the
                    // indices of entries not yet visited stay valid. Example: targets [3, 8, 11]
                    // with propValue 8: 11 is removed, 8 is kept, then 3 is removed.
                    for (int n = fwd.Count - 1; n >= 0; --n) {
                        if (propValue != null && fwd.GetAt(n) == propValue.ResourceId)
                            linkAlreadyExists = true;
                        else
                            RemoveLink (ptyId, ResourceStore.GetInstance().GetResource (fwd.GetAt(n)));
                    }
                }

                if (! linkAlreadyExists && propValue != null)
                    AddLink (ptyId, propValue);
            }

            _displayName = null;
        }

        /// <summary>
        /// Unassigns the value of a property.
        /// </summary>
        public void RemoveProperty(string prop)
        {
            int ptyId = ResourceStore.GetInstance().GetPropertyId (prop);
            RemoveProperty (ptyId);
        }

        /// <summary>
        /// Unassigns the value of a property given by its ID.
        /// </summary>
        public void RemoveProperty(int ptyId)
        {
            lock (this) 
            {
                if (_id == -1)
                    throw new DeletedResourceException();

                ItemKind ptyType = ResourceStore.GetInstance().GetPropertyType (ptyId);
                // Loads the kind first, so the stored value cannot be pulled back into the cache
                // by a later lazy load after it has been removed.
                EnsurePropTypeLoaded (ptyType);
                _propHT.Remove(ptyId);
                // While loading, only the cache entry is removed.
                if (!IsLoading)
                    ResourceStore.GetInstance().DeleteProperty (this, ptyId);
            }

            // Raised even when the property had no value to remove.
            ResourceStore.GetInstance().RaisePropertyChanged ((IRecord) this, ptyId);
            _displayName = null;
        }

        /// <summary>
        /// If the property is defined returns an <c>Object</c>, else
        /// returns null.
        /// </summary>
        /// <param name="prop">Name of the property</param>
        public object GetProperty(string prop)
        {
            return GetProperty (ResourceStore.GetInstance().GetPropertyId (prop));
        }

        public object GetProperty(int ptyId)
        {
            // A link property returns its first (lowest-ID) target or null. Any other kind returns
            // the cached value after its kind is loaded, or null if the property is unset.
            if (ResourceStore.GetInstance().GetPropertyType (ptyId) == ItemKind.Link)
                return GetLinkProperty (ptyId);

            lock (this)
            {
                EnsurePropTypeLoaded (ResourceStore.GetInstance().GetPropertyType (ptyId));
                return _propHT.GetItem(ptyId);
            }
        }

        /// <summary>
        /// Returns the String value associated with the named
        /// property.
        /// </summary>
        /// <param name="prop">Name of the property</param>
        public string GetStringProperty(string prop)
        {
            return GetStringProperty (ResourceStore.GetInstance().GetPropertyId (prop));
        }

        public string GetStringProperty(int ptyId)
        {
            // A LongText property is also accepted here; see GetTypedProperty.
            return (string) GetTypedProperty(ptyId, ItemKind.Text);
        }

        /// <summary>
        /// Returns the Integer value associated with the named
        /// property.
        /// </summary>
        /// <param name="prop">Name of the property</param>
        public int GetIntProperty(string prop)
        {
            return GetIntProperty (ResourceStore.GetInstance().GetPropertyId (prop));
        }

        public int GetIntProperty(int ptyId)
        {
            // An absent value maps to a default: 0 here, and DateTime.MinValue and 0.0 in the date
            // and double getters. Only HasProperty can tell an unset property from a stored
            // default.
            object o = GetTypedProperty (ptyId, ItemKind.Integer);
            if (o == null) 
                return 0;
            else
                return (int) o;
        }

        /// <summary>
        /// Returns the Date value associated with the named
        /// property. 
        /// </summary>
        /// <param name="prop">Name of the property</param>
        public DateTime GetDateProperty(string prop)
        {
            return GetDateProperty (ResourceStore.GetInstance().GetPropertyId (prop));
        }

        public DateTime GetDateProperty(int ptyId)
        {
            object o = GetTypedProperty (ptyId, ItemKind.Date);
            if (o == null)
                return DateTime.MinValue;
            else
                return (DateTime) o;
        }

        /// <summary>
        /// Returns the Double value associated with the named
        /// property. 
        /// </summary>
        /// <param name="prop">Name of the property</param>
        public double GetDoubleProperty(string prop)
        {
            return GetDoubleProperty (ResourceStore.GetInstance().GetPropertyId (prop));
        }

        public double GetDoubleProperty(int ptyId)
        {
            object o = GetTypedProperty (ptyId, ItemKind.Real);
            if (o == null)
                return 0.0;
            else
                return (double) o;
        }

        /// <summary>
        /// Returns the Stream value associated with the named
        /// property.
        /// </summary>
        /// <param name="prop">Name of the property</param>
        /// <remarks>
        /// If the cached stream has already been closed, it is reopened
        /// from the store.
        /// </remarks>
        public Stream GetBlobProperty(string prop)
        {
            return GetBlobProperty (ResourceStore.GetInstance().GetPropertyId (prop));
        }

        public Stream GetBlobProperty(int ptyId)
        {
            // A missing property returns null. A closed stream is replaced by a fresh one from
            // OpenBlob, and the fresh stream is stored back into the cache for later calls.
            Stream istr = (Stream) GetTypedProperty (ptyId, ItemKind.Blob);
            if (istr != null && IsStreamClosed (istr)) 
            {
                istr = ResourceStore.GetInstance().OpenBlob (_id, ptyId);
                _propHT.SetItem(ptyId, istr);
            }
            return istr;
        }

        /// <summary>
        /// A stream counts as closed when CanRead is false or when reading CanRead throws
        /// ObjectDisposedException, so a write-only stream also counts as closed.
        /// </summary>
        private static bool IsStreamClosed (Stream output)
        {
            bool read;

            try {
                read = output.CanRead;
            }
            catch (System.ObjectDisposedException) {
                read = false;
            }

            return ! read;
        }

        /// <summary>
        /// Returns the Resource value associated with the named
        /// property. 
        /// </summary>
        /// <param name="prop">Name of the property</param>
        public IRecord GetLinkProperty(string prop)
        {
            return GetLinkProperty (ResourceStore.GetInstance().GetPropertyId (prop));
        }

        public IRecord GetLinkProperty(int ptyId)
        {
            if (ResourceStore.GetInstance().GetPropertyType (ptyId) != ItemKind.Link)
                throw new ResourceException (ptyId + " is not a link property");

            lock (this) 
            {
                if (! IsPropTypeLoaded (ItemKind.Link))
                    LoadLinks();

                // Lists are sorted ascending, so the target returned is the one with the lowest
                // resource ID; for example, targets [4, 12] return resource 4. For a directed
                // property only the positive-key list, the outgoing side, is read.
                IntArrayList res = GetLinkList (ptyId);
                if (res != null && res.Count > 0)
                    return ResourceStore.GetInstance().GetResource (res.GetAt(0));
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns null when the property has no links. The cast throws if the key holds a non-link
        /// value.
        /// </summary>
        private IntArrayList GetLinkList(int ptyId)
        {
            return (IntArrayList) _propHT.GetItem(ptyId);
        }

        private object GetTypedProperty(int ptyId, ItemKind expectedType)
        {
            ItemKind ptyType = ResourceStore.GetInstance().GetPropertyType (ptyId);
            // The stored kind must equal the requested one, except that a LongText property may be
            // read as Text. Any other mismatch throws with the property's name; for example,
            // reading a Date property through GetIntProperty throws.
            if (ptyType != expectedType) {
                if (ptyType != ItemKind.LongText || expectedType != ItemKind.Text)
                    throw new ResourceException (ResourceStore.GetInstance().GetPropertyName (ptyId) + " is not a " + expectedType + " property");
            }

            lock (this) 
            {
                EnsurePropTypeLoaded (ptyType);
                return _propHT.GetItem(ptyId);
            }
        }

        /// <summary>
        /// Returns the value of the named property as text. Link properties
        /// give the display names of their targets.
        /// </summary>
        public string GetTextProperty(string prop)
        {
            int ptyId = ResourceStore.GetInstance().GetPropertyId (prop); 
            return GetTextProperty (ptyId);
        }

        public string GetTextProperty(int ptyId)
        {
            // Links are rendered as their targets' display names. Other values use ToString, and
            // an unset property gives an empty string.
            ItemKind ptyType = ResourceStore.GetInstance().GetPropertyType (ptyId);
            if (ptyType == ItemKind.Link)
                return GetLinkText (ptyId);

            object ret;

            lock (this) 
            {
                EnsurePropTypeLoaded (ptyType);
                ret = _propHT.GetItem(ptyId);
            }

            if (ret == null)
                return String.Empty;
            else
                return ret.ToString();
        }

        private string GetLinkText(int ptyId)
        {
            lock (this) 
            {
                if (! IsPropTypeLoaded (ItemKind.Link))
                    LoadLinks();

                IntArrayList res = GetLinkList (ptyId);
                // No list means no links. A list that is present holds at least one ID, so
                // GetAt(0) always has an element.
                if (res == null)
                    return String.Empty;
                else {
                    string s = ResourceStore.GetInstance().GetResource (res.GetAt(0)).DisplayName;

                    // check if there're more than one link
                    if (res.Count == 1)
                        return s;

                    // Several targets are joined with ', ' in ascending ID order: targets 4 and 12
                    // named 'A' and 'B' give 'A, B'.
                    System.Text.StringBuilder ret = new StringBuilder (s);
                    for (int i = 1; i < res.Count; ++i) {
                        ret.Append (", "); 
                        ret.Append (ResourceStore.GetInstance().GetResource(res.GetAt(i)).DisplayName);
                    }
                    return ret.ToString();
                }
            }
        }

        /// <summary>
        /// Returns <c>true</c> if a value is assigned to the named property,
        /// otherwise <c>false</c>.
        /// </summary>
        /// <param name="prop">Name of the property</param>
        public bool HasProperty(string prop)
        {
            return HasPropertyCore (ResourceStore.GetInstance().GetPropertyId (prop), false);
        }

        public bool HasProperty(int ptyId)
        {
            return HasPropertyCore (ptyId, false);
        }

        private bool HasPropertyCore(int ptyId, bool forwardOnly)
        {
            // forwardOnly matters only for link properties: when it is false, an incoming directed
            // link under the negated ID also counts as having the property.
            ItemKind ptyType = ResourceStore.GetInstance().GetPropertyType (ptyId);
            if (ptyType == ItemKind.Link)
                return HasLinkProperty (ptyId, forwardOnly);

            lock (this) 
            {
                EnsurePropTypeLoaded (ptyType);
                return _propHT.ContainsKey (ptyId);
            }
        }

        private bool HasLinkProperty(int ptyId, bool forwardOnly) 
        {
            lock (this) 
            {
                if (! IsPropTypeLoaded (ItemKind.Link))
                    LoadLinks();

                if (GetLinkList (ptyId) != null)
                    return true;

                // A link from another resource to this one through a directed property counts
                // unless the caller asked for the forward side only.
                if (!forwardOnly && ResourceStore.GetInstance().IsDirectedLink (ptyId) && GetLinkList (-ptyId) != null)
                    return true;

                return false;
            }
        }

        private void EnsurePropTypeLoaded(ItemKind ptyType) 
        {
            // Loads each kind at most once. The bit is set only after LoadPropType returns, so a
            // load that throws is tried again on the next access.
            if (! IsPropTypeLoaded (ptyType)) 
            {
                // Needed for resources built by the ID-only constructor, which leaves the table
                // null.
                if (_propHT == null)
                    _propHT = new IntHashTable (HashSize);

                LoadPropType (ptyType);
                _loadedKindFlags |= (byte) (1 << (int)ptyType);
            }
        }

        private void LoadAllProperties()
        {
            // Runs through the ItemKind values from Integer up to, but not including, 7, and skips
            // Link, which LoadLinks loads separately.
            for (ItemKind ptyType = ItemKind.Integer; (int) ptyType < 7; ++ptyType)
                if (ptyType != ItemKind.Link)
                    EnsurePropTypeLoaded (ptyType);
        }

        public void AddLink (string name, IRecord res) 
        {
            AddLink (ResourceStore.GetInstance().GetPropertyId (name), res);
        }

        public void AddLink(int ptyId, IRecord res)
        {
            // The target must be a Resource; the cast throws for any other IRecord implementation.
            Resource dest_res = (Resource) res;

            if (_id == -1)
                throw new DeletedResourceException ("The link source resource has been deleted");

            if (dest_res.ResourceId == -1)
                throw new DeletedResourceException ("The link target resource has been deleted");

            // If only the target is still loading, the link is recorded from the target's side
            // instead, with the ID of a directed property negated so that it lands in the target's
            // incoming list. The target's FlushToStore later writes the link to the store.
            if (!IsLoading && ResourceStore.GetInstance().IsLoading(res.ResourceId))
            {
                res.AddLink(ResourceStore.GetInstance().IsDirectedLink (ptyId) ? -ptyId : ptyId, this);
                return;
            }

            if (! IsPropTypeLoaded (ItemKind.Link))
                LoadLinks();
            if (! dest_res.IsPropTypeLoaded (ItemKind.Link))
                dest_res.LoadLinks();

            // A link that already exists stops here, with no mirror entry, no store write and no
            // cache reset.
            if (!AddLinkEntry (this, ptyId, dest_res))
                return;

            // While this resource is loading, only its own list changes; FlushToStore adds the
            // mirror entry and the store row later.
            if (!IsLoading) 
            {
                // The target records a directed link under the negated ID, which keeps incoming
                // links apart from outgoing ones.
                if (ResourceStore.GetInstance().IsDirectedLink (ptyId))
                    AddLinkEntry (dest_res, -ptyId, this);
                else
                    AddLinkEntry (dest_res, ptyId, this);

                // The store row names this resource as the source and uses the positive property
                // ID.
                ResourceStore.GetInstance().InsertLink (ResourceId, res.ResourceId, ptyId);
            }

            _displayName = null;
            // Goes through the DisplayName setter; with null it stores nothing and only clears the
            // target's cached name.
            dest_res.DisplayName = null; 
        }

        /// <summary>
        /// Inserts dest's ID into origin's list for ptyId, keeping the list ascending and free of
        /// duplicates, and returns false if the ID was already there. Example: with list [2, 7, 10]
        /// and ID 5, BinarySearch gives ~2, so 5 goes to index 2 and the list becomes [2, 5, 7,
        /// 10]. OnLinkAdded is raised once for each new entry, after the lock on origin is
        /// released.
        /// </summary>
        private static bool AddLinkEntry(Resource origin, int ptyId, Resource dest)
        {
            lock (origin) 
            {
                if (! origin.IsPropTypeLoaded (ItemKind.Link))
                    origin.LoadLinks ();

                IntArrayList nodes = origin.GetLinkList (ptyId);
                if (nodes == null) 
                {
                    nodes = new IntArrayList();
                    origin._propHT.SetItem(ptyId, nodes);
                }

                lock (nodes) 
                {
                    int pos = nodes.BinarySearch (dest.ResourceId);
                    if (pos >= 0)
                        return false;

                    nodes.Insert (~pos, dest.ResourceId);
                }
            }

            ResourceStore.GetInstance().OnLinkAdded ((IRecord) origin, (IRecord) dest, ptyId);
            return true;
        }

        /// <summary>
        /// Determines if a resource is a target of the given link property
        /// of this one.
        /// </summary>
        /// <param name="prop">Name of the link property</param>
        /// <param name="res">Resource to check if it's a target</param>
        public bool ContainsLink(string prop, IRecord res)
        {
            return ContainsLink (ResourceStore.GetInstance().GetPropertyId (prop), res);
        }

        public bool ContainsLink(int ptyId, IRecord res) 
        {
            // Checks only the list under exactly ptyId: for a directed property that means
            // outgoing targets, and a negated ID checks incoming sources.
            lock (this) 
            {
                if (!IsPropTypeLoaded (ItemKind.Link))
                    LoadLinks();

                IntArrayList lc = GetLinkList (ptyId);
                if (lc == null)
                    return false;

                return lc.BinarySearch (res.ResourceId) >= 0;
            }
        }

        /// <summary>
        /// Deletes the link connecting with the specified resource via the
        /// named link property.
        /// </summary>
        public void RemoveLink(string prop, IRecord res)
        {
            RemoveLink (ResourceStore.GetInstance().GetPropertyId (prop), res);
        }

        public void RemoveLink(int ptyId, IRecord dest_res) 
        {
            if (dest_res == null)
                throw new ArgumentNullException ("target");

            Resource res = (Resource) dest_res;

            if (_id == -1)
                throw new DeletedResourceException();

            // For a directed property, links in both directions between the two resources are
            // removed: first the entries under the negated ID, then those under ptyId, each on
            // this side and, unless this resource is loading, on the target's side. Entries that
            // are missing are skipped.
            if (ResourceStore.GetInstance().IsDirectedLink (ptyId)) {
                RemoveLinkEntry (this, -ptyId, res);

                if (! IsLoading)
                    RemoveLinkEntry (res, -ptyId, this);
            } 

            RemoveLinkEntry (this, ptyId, res);

            if (!IsLoading)
                RemoveLinkEntry (res, ptyId, this);

            _displayName = null;
            res.DisplayName = null;
        }

        /// <summary>
        /// Removing the last ID drops the list from _propHT, which keeps stored lists non-empty.
        /// OnLinkRemoved fires only when an entry was actually removed, and it fires while origin
        /// is still locked.
        /// </summary>
        private static void RemoveLinkEntry(Resource origin, int ptyId, Resource dest_res) 
        {
            lock (origin) 
            {
                if (! origin.IsPropTypeLoaded (ItemKind.Link))
                    origin.LoadLinks();

                IntArrayList nodes = origin.GetLinkList (ptyId);
                if (nodes != null) 
                {
                    bool destExists = false;
                    bool empty = false;

                    lock (nodes) 
                    {
                        int pos = nodes.BinarySearch (dest_res.ResourceId);
                        if (pos >= 0) {
                            nodes.RemoveAt (pos);
                            destExists = true;
                            if (nodes.Count == 0)
                                empty = true;
                        }
                    }

                    if (empty)
                        origin._propHT.Remove (ptyId);

                    if (destExists)
                        ResourceStore.GetInstance().OnLinkRemoved ((IRecord) origin, (IRecord) dest_res, ptyId); // trigger for unlink
                }
            }
        }

        /// <summary>
        /// Returns the resources linked through the given property, including
        /// the inverse side of a directed link.
        /// </summary>
        /// <param name="resType">Type of the linked resources</param>
        public IDataTable GetLinks(string resType, string prop)
        {
            return QueryLinks (resType, ResourceStore.GetInstance().GetPropertyId (prop), false, false);
        }

        public IDataTable GetLinks(string resType, int ptyId)
        {
            return QueryLinks (resType, ptyId, false, false);
        }

        public IDataTable GetInverseLinks(string resType, string prop)
        {
            return QueryLinks (resType, ResourceStore.GetInstance().GetPropertyId (prop), true, false);
        }

        public IDataTable GetInverseLinks(string resType, int ptyId)
        {
            return QueryLinks (resType, ptyId, true, false);
        }

        public IDataTable GetDirectedLinks(string resType, string prop)
        {
            int ptyId = ResourceStore.GetInstance().GetPropertyId (prop);
            CheckDirectedLinkProperty (ptyId);
            return QueryLinks (resType, ptyId, false, true);
        }

        public IDataTable GetDirectedLinks(string resType, int ptyId)
        {
            CheckDirectedLinkProperty (ptyId);
            return QueryLinks (resType, ptyId, false, true);
        }

        public IDataTable GetInverseDirectedLinks(string resType, string prop)
        {
            int ptyId = ResourceStore.GetInstance().GetPropertyId (prop);
            CheckDirectedLinkProperty (ptyId);
            return QueryLinks (resType, ptyId, true, true);
        }

        public IDataTable GetInverseDirectedLinks(string resType, int ptyId)
        {
            CheckDirectedLinkProperty (ptyId);
            return QueryLinks (resType, ptyId, true, true);
        }

        /// <summary>
        /// The Reverse variants pass the negated ID, so they read the incoming side of the directed
        /// property.
        /// </summary>
        public IDataTable GetReverseDirectedLinks (string resType, string prop)
        {
            int ptyId = ResourceStore.GetInstance().GetPropertyId (prop);
            CheckDirectedLinkProperty (ptyId);
            return QueryLinks (resType, -ptyId, false, true);
        }

        public IDataTable GetReverseDirectedLinks(string resType, int ptyId)
        {
            CheckDirectedLinkProperty (ptyId);
            return QueryLinks (resType, -ptyId, false, true);
        }

        public IDataTable GetInverseReverseDirectedLinks (string resType, string prop)
        {
            int ptyId = ResourceStore.GetInstance().GetPropertyId (prop);
            CheckDirectedLinkProperty (ptyId);
            return QueryLinks (resType, -ptyId, true, true);
        }

        public IDataTable GetInverseReverseDirectedLinks (string resType, int ptyId)
        {
            CheckDirectedLinkProperty (ptyId);
            return QueryLinks (resType, -ptyId, true, true);
        }

        /// <summary>
        /// Throws unless the property is a directed link. The directed queries run this check
        /// first, and that is why QueryLinks skips its own link-type check when directed is set.
        /// </summary>
        private void CheckDirectedLinkProperty(int ptyId)
        {
            if (ResourceStore.GetInstance().GetPropertyType (ptyId) != ItemKind.Link)
                throw new ResourceException (ptyId + " is not a link property");

            if (!ResourceStore.GetInstance().IsDirectedLink (ptyId))
                throw new ResourceException (ptyId + " is not a directed link property");
        }

        private IDataTable QueryLinks (string resTypeName, int ptyId,
                                    bool getInverseLinked,
                                    bool directed)
        {
            if (!directed && ResourceStore.GetInstance().GetPropertyType (ptyId) != ItemKind.Link)
                throw new ResourceException (ptyId + " is not a link property");

            int resTypeId;

            // A null type name is passed on as -1.
            if (resTypeName == null)
                resTypeId = -1;
            else
                resTypeId = ResourceStore.GetInstance().GetTypeId (resTypeName);

            IntArrayList lc;

            lock (this) 
            {
                if (! IsPropTypeLoaded (ItemKind.Link))
                    LoadLinks();

                lc = GetLinkList (ptyId);
                // An undirected query of a directed property sees both sides: the outgoing list
                // and the incoming list under the negated ID. They are combined with
                // IntArrayList.Merge when both exist; otherwise whichever one exists is used.
                if (! directed && ResourceStore.GetInstance().IsDirectedLink (ptyId)) {
                    IntArrayList lc2 = GetLinkList (-ptyId);
                    if (lc == null)
                        lc = lc2;
                    else if (lc2 != null)
                        lc = IntArrayList.Merge (lc, lc2);
                }
            }

            // lc is null when no links exist and is passed on as it is.
            return new LinkedResourceList2 (this, resTypeId, ptyId, getInverseLinked, directed, lc);
        }

        /// <summary>
        /// Returns a list of property IDs through which other resources
        /// are connected.
        /// </summary>
        public ArrayList GetLinkPropertyIds()
        {
            return CollectLinkPropertyIds (true);
        }

        private ArrayList CollectLinkPropertyIds (bool removeNeg)
        {
            // Lists the keys of _propHT whose property type is Link, in table order. With
            // removeNeg set, a negative key is folded to its positive ID and any repeat is
            // dropped; without it, each key keeps its sign.
            lock (this) 
            {
                if (!IsPropTypeLoaded (ItemKind.Link))
                    LoadLinks();

                ArrayList ret = new ArrayList();
                foreach (IntHashTable.IntEntry entry in _propHT) 
                {
                    int ptyId = entry.Key;
                    if (ResourceStore.GetInstance().GetPropertyType (ptyId) == ItemKind.Link) {
                        if (removeNeg && ptyId < 0)
                            ptyId = -ptyId;

                        if (ret.IndexOf (ptyId) < 0)
                            ret.Add (ptyId);
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Deletes the resource from the repository.
        /// </summary>
        public void Delete()
        {
            if (_id == -1)	// already deleted
                return;

            ResourceStore.GetInstance().RaiseDeleting (this);	// send delete event

            // DeleteLocal runs in finally, so the cache entry and the links are dropped even when
            // the store delete throws; the exception still reaches the caller.
            try {
                ResourceStore.GetInstance().DeleteResource (this);	// actual delete
            }
            finally {
                DeleteLocal();		// update client-side memory representation 
            }
        }

        private void DeleteLocal()
        {
            ArrayList disconnected = new ArrayList();

            lock (this) 
            {
                // Checked again under the lock so that two deletes running at once do not both
                // disconnect links.
                if (_id == -1)
                    return; 

                if (! IsLoading)
                    DisconnectAllLinks (disconnected);

                ResourceStore.GetInstance().RemoveFromCache (this);
                // _id becomes -1 before the cascade, so a cycle that leads back to this resource
                // finds it deleted and stops.
                _id = -1;

                // Resources reached through properties flagged CascadeDelete are deleted in turn,
                // skipping any that are already deleted.
                foreach (IRecord link in disconnected)
                    if (link.ResourceId != -1)
                        link.Delete();	// recursive 
            }
        }

        private void DisconnectAllLinks (ArrayList cachedLinks) 
        {
            // Uses signed keys, so the outgoing and incoming sides of a directed property are each
            // handled under their own key.
            ArrayList lc2 = CollectLinkPropertyIds (false);

            for (int i = 0; i < lc2.Count; ++i) 
            {
                int ptyId = (int) lc2 [i];
                // Whether deletion cascades along this property, read from the store's link flags.
                bool cache = (ResourceStore.GetInstance().GetLinkFlags (ptyId) & ToggleFlags.CascadeDelete) != 0;
                // Cloned because RemoveLinkEntry removes IDs from the live list during the loop,
                // and drops the list from _propHT when it empties.
                IntArrayList nodes = (IntArrayList) GetLinkList (ptyId).Clone();

                foreach (int targetId in nodes) 
                {
                    Resource res = (Resource) ResourceStore.GetInstance().GetResource (targetId);
                    RemoveLinkEntry (this, ptyId, res);
                    // The other side's entry is removed under the negated key for a directed
                    // property and under the same key otherwise, matching how AddLink stored it.
                    if (ResourceStore.GetInstance().IsDirectedLink (ptyId))
                        RemoveLinkEntry (res, -ptyId, this);
                    else 
                        RemoveLinkEntry (res, ptyId, this);

                    if (cache)
                        cachedLinks.Add (res);
                }
            }
        }

        /// <summary>
        /// Saves the resource to the repository.
        /// </summary>
        public void Save()
        {
            ResourceStore.GetInstance().SaveResource (this);
        }

        /// <summary>
        /// Releases the resource. When the last reference is released, a
        /// resource still being loaded is written to the store and the link
        /// restrictions are validated.
        /// </summary>
        public void Release()
        {
            // Only a return of zero leads to the flush and the restriction check. The flush comes
            // first, so a resource that was loading is written out before its restrictions are
            // validated.
            if (ResourceStore.GetInstance().ReleaseResource (this) == 0) {
                if (IsLoading)
                    FlushToStore();

                LinkRestrictions.ValidateRestrictions (this);
            }
        }

        /// <summary>
        /// Returns the resources this resource links to.
        /// </summary>
        public IDataTable GetOutgoingLinks()
        {
            return new SingleResourceList(this, false);
        }

        /// <summary>
        /// Returns the resources linking to this resource.
        /// </summary>
        public IDataTable GetIncomingLinks()
        {
            return new SingleResourceList(this, true);
        }

        private void LoadPropType(ItemKind ptyType)
        {
            if (_id == -1)
                throw new DeletedResourceException();

            // The row collection is disposed in finally, including when a stored value fails
            // validation in LoadProperties.
            IItemCollection rows = ResourceStore.GetInstance().LoadProperties (_id, ptyType);
            try {
                LoadProperties (rows);
            }
            finally {
                ((IDisposable) rows).Dispose();
            }
        }

        /// <summary>
        /// Each row supplies PropType and PropValue. Values are checked with the same rules as
        /// SetProperty, so a stored value of the wrong CLR type throws ResourceException and stops
        /// the load.
        /// </summary>
        private void LoadProperties(IItemCollection rows)
        {
            for (int i = 0; i < ((ICollection) rows).Count; ++i) 
            {
                IStateStore row = rows[i];
                int ptyId = row.GetInt ("PropType");
                object value = row.GetValue ("PropValue");
                ValidatePropertyValue (ptyId, value);
                _propHT.Put (ptyId, value);
            }
        }

        private void LoadLinks()
        {
            if (_propHT == null)
                _propHT = new IntHashTable (HashSize);

            // Outgoing rows name the target in Id2 and incoming rows name the source in Id; both
            // collections must arrive sorted by that linked ID.
            IItemCollection outgoing = ResourceStore.GetInstance().LoadLinksFrom (_id);
            IItemCollection incoming = ResourceStore.GetInstance().LoadLinksTo (_id);
            // lastId is shared across all properties and both directions, so the merged row stream
            // as a whole must be non-decreasing.
            int lastId = -1;

            try 
            {
                int outIndex = 0;
                int inIndex = 0;

                // Merges the two sorted row sets by linked ID so that each list receives its IDs
                // in ascending order, taking the incoming row on ties. Example: outgoing targets 3
                // and 9 with incoming source 5 add 3, then 5, then the leftover 9 in the tail
                // loop.
                if (((ICollection) outgoing).Count > 0 && ((ICollection) incoming).Count > 0) 
                {
                    IStateStore outRow = outgoing[outIndex];
                    IStateStore inRow = incoming[inIndex];

                    while (outIndex < ((ICollection) outgoing).Count && inIndex < ((ICollection) incoming).Count) 
                    {
                        int outId = outRow.GetInt ("Id2");
                        int inId = inRow.GetInt ("Id");

                        if (outId < inId) {
                            lastId = AddLoadedLink (outRow, "Id2", 1, lastId);
                            outIndex++;
                            if (outIndex < ((ICollection) outgoing).Count)
                                outRow = outgoing[outIndex];
                        }
                        else {
                            lastId = AddLoadedLink (inRow, "Id", -1, lastId);
                            inIndex++;
                            if (inIndex < ((ICollection) incoming).Count)
                                inRow = incoming[inIndex];
                        }
                    }
                }

                // Appends the rows left in either collection, or every row when the other
                // collection is empty.
                for (int i = outIndex; i < ((ICollection) outgoing).Count; ++i)
                    lastId = AddLoadedLink (outgoing[i], "Id2", 1, lastId);

                for (int i = inIndex; i < ((ICollection) incoming).Count; ++i)
                    lastId = AddLoadedLink (incoming[i], "Id", -1, lastId);
            }
            finally 
            {
                ((IDisposable) outgoing).Dispose();
                ((IDisposable) incoming).Dispose();
            }

            _loadedKindFlags |= 8;
        }

        private int AddLoadedLink(IStateStore row, string idColumn, int direction, int lastId)
        {
            // Appends to the list for the row's property, which stays sorted only because IDs
            // arrive in non-decreasing order; a decrease throws. A directed property's ID is
            // multiplied by direction (+1 outgoing, -1 incoming), while undirected links use the
            // plain ID both ways. Returns linkedId as the new lastId.
            int linkedId = row.GetInt (idColumn);
            if (linkedId < lastId)
                throw new ResourceException ("Link sorting order violation for resource " + _id);

            int ptyId = row.GetInt ("PropType");
            if (ResourceStore.GetInstance().IsDirectedLink (ptyId))
                ptyId *= direction;

            IntArrayList nodes = GetLinkList (ptyId);
            if (nodes == null) 
            {
                nodes = new IntArrayList();
                _propHT.SetItem(ptyId, nodes);
            }

            nodes.Add (linkedId);
            return linkedId;
        }

        private void FlushToStore()
        {
            // Creates the store record first, then writes every cached value and link from
            // _propHT.
            ResourceStore.GetInstance().CreateResource (_id);

            lock (this) 
            {
                foreach (IntHashTable.IntEntry entry in _propHT) 
                {
                    // Link lists are recognised by their IntArrayList type; every other value is
                    // written as a plain property.
                    IntArrayList nodes = entry.Value as IntArrayList;
                    if (nodes != null) 
                    {
                        for (int n = 0; n < nodes.Count; ++n) 
                        {
                            int ptyId = entry.Key;
                            // Each link is mirrored on the other resource, which received no entry
                            // while this one was loading. A directed key is negated so that the
                            // other side records the opposite direction.
                            if (ResourceStore.GetInstance().IsDirectedLink (ptyId))
                                ptyId = -ptyId;

                            AddLinkEntry ((Resource) ResourceStore.GetInstance().GetResource (nodes.GetAt(n)), ptyId, this);

                            // A negative key is an incoming directed link, so the other resource
                            // is written as the source with the positive property ID; otherwise
                            // this resource is the source.
                            if (entry.Key < 0)
                                ResourceStore.GetInstance().InsertLink (nodes.GetAt(n), _id, -entry.Key);
                            else
                                ResourceStore.GetInstance().InsertLink (_id, nodes.GetAt(n), entry.Key);
                        }
                    }
                    else
                        ResourceStore.GetInstance().InsertProperty (this, entry.Key, entry.Value);
                }
            }
        }

        public class PropertyCollection : IIndexedEnumerable 
        {
            /// <summary>
            /// A live view over the resource's cache. Nothing is copied, so Count and enumeration
            /// reflect later changes to the resource.
            /// </summary>
            private Resource res;

            internal PropertyCollection (Resource res) 
            {
                this.res = res;
            }

            public int Count 
            {
                get 
                {
                    // Counts positive keys only, because negative keys hold the incoming side of
                    // directed links; for example, keys 2, 5 and -5 count as 2.
                    int count = 0;

                    foreach (IntHashTable.IntEntry entry in res._propHT) 
                        if (entry.Key > 0)	// skip linked-by props
                            ++count;
                    return count;
                }
            }

            public IEnumerator CreateEnumerator()
            {
                return new PropertyEnumerator (res);
            }
        }

        public class PropertyEnumerator : IEnumerator 
        {
            private Resource res;
            private IEnumerator iterator;

            internal PropertyEnumerator (Resource res) 
            {
                this.res = res;
                this.iterator = res._propHT.GetEnumerator();
            }

            public void Reset()
            {
                iterator.Reset();
            }

            public object Current 
            {
                get 
                {
                    // Builds a new PropertyItem on each read; the item holds only the resource and
                    // the ID and reads the value on demand.
                    int ptyId = ((IntHashTable.IntEntry) iterator.Current).Key;
                    return new PropertyItem (res, ptyId);
                }
            }

            public bool MoveNext()
            {
                // Skips keys of zero or below, matching PropertyCollection.Count.
                while (true) 
                {
                    if (!iterator.MoveNext())
                        return false;

                    int ptyId = ((IntHashTable.IntEntry) iterator.Current).Key;				
                    if (ptyId > 0)
                        break;
                } 
                return true;
            }
        }

        public class PropertyItem : IValueEntry 
        {
            private Resource res;
            private int ptyId;

            internal PropertyItem (Resource res, int ptyId)
            {
                this.res = res;
                this.ptyId = ptyId;
            }

            public string Name
            {
                get { return ResourceStore.GetInstance().GetPropertyName(this.ptyId); }
            }

            public int Id
            {
                get { return this.ptyId; }
            }

            public ItemKind Type
            {
                get { return ResourceStore.GetInstance().GetPropertyType(this.ptyId); }
            }

            public object Value
            {
                get
                {
                    // A link property gives its lowest-ID target through GetLinkProperty. Other
                    // values are read straight from the cache without loading their kind, which
                    // the Properties getter has already loaded.
                    if (ResourceStore.GetInstance().GetPropertyType(ptyId) == ItemKind.Link)
                        return res.GetLinkProperty (ptyId);
                    else
                        return res._propHT.GetItem(ptyId);
                }
            }
        }
    }
}

namespace App.Data 
{
    /// <summary>
    /// The exception that is thrown when an operation is performed on a deleted resource.
    /// </summary>
    public class DeletedResourceException : ResourceException
    {
        /// <summary>
        /// -1 when the exception was built without an ID.
        /// </summary>
        private int resID;

        /// <summary>
        /// Constructs an instance of the class.
        /// </summary>
        public DeletedResourceException(): base ("Attempt to perform an operation on a deleted resource")
        {
            resID = -1;
        }

        /// <summary>
        /// Constructs an instance of the class.
        /// </summary>
        public DeletedResourceException(int id): base ("The resource with ID=" + id + " has been deleted") 
        {
            resID = id;
        }

        /// <summary>
        /// Constructs an instance of the class.
        /// </summary>
        public DeletedResourceException(string msg) : base (msg) 
        {
            resID = -1;
        }

        public int ResourceId
        {
            get { return resID; }
        }
    }

    /// <summary>
    /// The exception that is thrown when the caller attempts to reference a Resource
    /// that is not a valid resource in the repository.
    /// </summary>
    public class InvalidResourceIdException : ResourceException 
    {
        private int resourceID;

        public InvalidResourceIdException(int id) : base ("Invalid resource ID " + id) 
        {
            resourceID = id;
        }

        public InvalidResourceIdException(int id, string s) : base (s) 
        {
            resourceID = id;
        }

        public int ResourceId
        {
            get { return resourceID; }
        }
    }
}
