/*
 * Keeps resource, property and link registrations in parallel in-memory lists, and rows in three
 * StoreRow tables that are searched linearly. Type IDs count from 0 in registration order;
 * property IDs count from 1, so a negated ID can name the reverse side of a directed link. A
 * resource made by CreateResource(string) sits in the cache and in the loading set with a load
 * count of 1, and its row is written only when CreateResource(int) runs; until then no change,
 * link or delete events are raised for it. Most members lock the instance, and every event is
 * raised after the lock has been released.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppGlobals;
using App.Caching;

namespace App.Data
{
	// The repository of resources: resource, property and link types, the rows of resources, their property
	// values and their links, the cache of Resource objects, and the events that resource lists follow.
	public class ResourceStore
	{
		/// <summary>
		/// Single shared store, created on the first GetInstance call and kept for the life of the
		/// process.
		/// </summary>
		private static ResourceStore myInstance;

		/// <summary>
		/// Type names and display name templates are parallel lists indexed by type ID.
		/// </summary>
		private List<string> myTypeNames = new List<string>();

		private List<string> myDisplayNameTemplates = new List<string>();

		private Dictionary<string, int> myTypeIds = new Dictionary<string, int>();

		/// <summary>
		/// These four parallel lists are indexed by property ID minus one.
		/// </summary>
		private List<string> myPropertyNames = new List<string>();

		private List<ItemKind> myPropertyKinds = new List<ItemKind>();

		private List<ToggleFlags> myPropertyFlags = new List<ToggleFlags>();

		private List<bool> myDirectedLinks = new List<bool>();

		private Dictionary<string, int> myPropertyIds = new Dictionary<string, int>();

		/// <summary>
		/// Resource rows hold Id and Type; property rows hold Id, PropType and PropValue; link rows
		/// hold Id, Id2 and PropType.
		/// </summary>
		private List<StoreRow> myResourceRows = new List<StoreRow>();

		private List<StoreRow> myPropertyRows = new List<StoreRow>();

		private List<StoreRow> myLinkRows = new List<StoreRow>();

		private Dictionary<int, Resource> myCache = new Dictionary<int, Resource>();

		/// <summary>
		/// IDs of resources that are created but whose row has not been written yet.
		/// </summary>
		private HashSet<int> myLoading = new HashSet<int>();

		/// <summary>
		/// Outstanding load count per resource ID; an ID with no entry counts as zero.
		/// </summary>
		private Dictionary<int, int> myLoadCounts = new Dictionary<int, int>();

		/// <summary>
		/// Starts at 1 and only grows, so an ID from a deleted resource is never handed out again.
		/// </summary>
		private int myNextId = 1;

		public event EntityHandler ResourceChanged;

		public event EventHandler ResourceDeleted;

		public event ItemEventHandler LinkAdded;

		public event ItemEventHandler LinkDeleted;

		private ResourceStore()
		{
			// _DisplayName is registered before anything else, so it always gets property ID 1.
			RegisterPropertyType("_DisplayName", ItemKind.Text, ToggleFlags.Internal);
		}

		public static ResourceStore GetInstance()
		{
			if (myInstance == null)
			{
				myInstance = new ResourceStore();
			}
			return myInstance;
		}

		/// <summary>
		/// Registering an existing name returns its ID and keeps the template from the first
		/// registration; a new name gets the current count, so the first type is 0.
		/// </summary>
		public int RegisterResourceType(string name, string displayNameTemplate)
		{
			lock (this)
			{
				int typeId;
				if (!myTypeIds.TryGetValue(name, out typeId))
				{
					typeId = myTypeNames.Count;
					myTypeNames.Add(name);
					myDisplayNameTemplates.Add(displayNameTemplate);
					myTypeIds.Add(name, typeId);
				}
				return typeId;
			}
		}

		public int RegisterPropertyType(string name, ItemKind kind, ToggleFlags flags)
		{
			return RegisterProperty(name, kind, flags, false);
		}

		public int RegisterLinkType(string name, ValueMask mask, ToggleFlags flags)
		{
			return RegisterProperty(name, ItemKind.Link, flags, (mask & ValueMask.Directed) != 0);
		}

		private int RegisterProperty(string name, ItemKind kind, ToggleFlags flags, bool directed)
		{
			lock (this)
			{
				int ptyId;
				// A name that is already registered keeps its first ID, flags and direction; only
				// a different kind is an error.
				if (myPropertyIds.TryGetValue(name, out ptyId))
				{
					if (GetPropertyType(ptyId) != kind)
					{
						throw new ResourceException("Property " + name + " is registered as " + GetPropertyType(ptyId));
					}
					return ptyId;
				}
				myPropertyNames.Add(name);
				myPropertyKinds.Add(kind);
				myPropertyFlags.Add(flags);
				myDirectedLinks.Add(directed);
				// The ID is the count after adding, so IDs start at 1 and PropertyIndex subtracts
				// 1 to reach the list slot; 0 is never a valid ID.
				ptyId = myPropertyNames.Count;
				myPropertyIds.Add(name, ptyId);
				return ptyId;
			}
		}

		public int GetTypeId(string name)
		{
			int typeId;
			if (!myTypeIds.TryGetValue(name, out typeId))
			{
				throw new ResourceException("Invalid resource type " + name);
			}
			return typeId;
		}

		public string GetTypeName(int typeId)
		{
			CheckTypeId(typeId);
			return myTypeNames[typeId];
		}

		public string GetDisplayNameTemplate(int typeId)
		{
			CheckTypeId(typeId);
			return myDisplayNameTemplates[typeId];
		}

		/// <summary>
		/// Valid type IDs run from 0 to the number of registered types minus one.
		/// </summary>
		private void CheckTypeId(int typeId)
		{
			if (typeId < 0 || typeId >= myTypeNames.Count)
			{
				throw new ResourceException("Invalid resource type ID " + typeId);
			}
		}

		public int GetPropertyId(string name)
		{
			int ptyId;
			if (!myPropertyIds.TryGetValue(name, out ptyId))
			{
				throw new ResourceException("Invalid property " + name);
			}
			return ptyId;
		}

		// A negative ID is the reverse side of a directed link property.
		private int PropertyIndex(int ptyId)
		{
			// Example: 3 and -3 both map to slot 2, and 0 maps to -1, which throws.
			int index = System.Math.Abs(ptyId) - 1;
			if (index < 0 || index >= myPropertyNames.Count)
			{
				throw new ResourceException("Invalid property ID " + ptyId);
			}
			return index;
		}

		public string GetPropertyName(int ptyId)
		{
			return myPropertyNames[PropertyIndex(ptyId)];
		}

		public ItemKind GetPropertyType(int ptyId)
		{
			return myPropertyKinds[PropertyIndex(ptyId)];
		}

		public ToggleFlags GetLinkFlags(int ptyId)
		{
			return myPropertyFlags[PropertyIndex(ptyId)];
		}

		public bool IsDirectedLink(int ptyId)
		{
			return myDirectedLinks[PropertyIndex(ptyId)];
		}

		// A new resource stays loading until its last Release writes it to the store.
		public IRecord CreateResource(string typeName)
		{
			// The type is checked before the lock is taken, so an unknown name throws without
			// using up an ID.
			int typeId = GetTypeId(typeName);
			lock (this)
			{
				int id = myNextId++;
				Resource res = new Resource(id, typeId);
				myCache[id] = res;
				myLoading.Add(id);
				// The count of 1 belongs to the caller that created the resource; ReleaseResource
				// takes it back.
				myLoadCounts[id] = 1;
				return res;
			}
		}

		internal bool IsLoading(int id)
		{
			lock (this)
			{
				return myLoading.Contains(id);
			}
		}

		internal void CreateResource(int id)
		{
			Resource res;
			lock (this)
			{
				// The resource must already be in the cache, or the dictionary lookup throws
				// KeyNotFoundException.
				res = myCache[id];
				StoreRow row = new StoreRow(myResourceRows);
				row.SetValue("Id", id);
				row.SetValue("Type", res.TypeId);
				row.Save();
				// Leaving the loading set here is what lets later change and link events for this
				// resource be raised.
				myLoading.Remove(id);
			}
			// -1: the resource as a whole
			if (ResourceChanged != null)
			{
				ResourceChanged(this, new PropertyEventArgs(res, -1));
			}
		}

		/// <summary>
		/// Returns the count that remains. Example: a count of 2 becomes 1 and returns 1; a count
		/// of 1 removes the entry and returns 0; an ID with no entry also returns 0.
		/// </summary>
		internal int ReleaseResource(Resource res)
		{
			lock (this)
			{
				int count;
				if (!myLoadCounts.TryGetValue(res.ResourceId, out count))
				{
					return 0;
				}
				count--;
				if (count > 0)
				{
					myLoadCounts[res.ResourceId] = count;
					return count;
				}
				myLoadCounts.Remove(res.ResourceId);
				return 0;
			}
		}

		// A stored resource's values are written as they are set; a loading one is written now.
		internal void SaveResource(Resource res)
		{
			if (!IsLoading(res.ResourceId))
			{
				return;
			}
			lock (this)
			{
				// Dropping the count first means that any ReleaseResource call for this resource
				// finds no entry and returns 0.
				myLoadCounts.Remove(res.ResourceId);
			}
			res.Release();
		}

		public IRecord GetResource(int id)
		{
			lock (this)
			{
				Resource res;
				// A cached resource is returned even when it has no row yet, which is how a
				// loading resource can be found.
				if (myCache.TryGetValue(id, out res))
				{
					return res;
				}
				if (FindResourceRow(id) == null)
				{
					throw new InvalidResourceIdException(id);
				}
				// An uncached resource needs a stored row; it is then built by ID and cached, so
				// later calls return the same object.
				res = new Resource(id);
				myCache[id] = res;
				return res;
			}
		}

		public int GetResourceTypeId(int id)
		{
			lock (this)
			{
				Resource res;
				// Looking in the cache first lets a loading resource report its type before it has
				// a row.
				if (myCache.TryGetValue(id, out res))
				{
					return res.TypeId;
				}
				StoreRow row = FindResourceRow(id);
				if (row == null)
				{
					throw new InvalidResourceIdException(id);
				}
				return row.GetInt("Type");
			}
		}

		/// <summary>
		/// Clears the cache entry, the loading mark and the load count together, so none of the
		/// three is left behind.
		/// </summary>
		internal void RemoveFromCache(Resource res)
		{
			lock (this)
			{
				myCache.Remove(res.ResourceId);
				myLoading.Remove(res.ResourceId);
				myLoadCounts.Remove(res.ResourceId);
			}
		}

		/// <summary>
		/// The sender is the resource itself, not the store, and a loading resource raises nothing.
		/// </summary>
		internal void RaiseDeleting(Resource res)
		{
			if (!IsLoading(res.ResourceId) && ResourceDeleted != null)
			{
				ResourceDeleted(res, EventArgs.Empty);
			}
		}

		internal void DeleteResource(Resource res)
		{
			int id = res.ResourceId;
			lock (this)
			{
				StoreRow row = FindResourceRow(id);
				if (row != null)
				{
					row.Delete();
				}
				// FindAll copies the matches into a new list, so Delete can remove rows from the
				// table while the loop runs.
				foreach (StoreRow propertyRow in myPropertyRows.FindAll(r => r.GetInt("Id") == id))
				{
					propertyRow.Delete();
				}
				// Links are removed in both directions: rows where the resource is the origin and
				// rows where it is the target.
				foreach (StoreRow linkRow in myLinkRows.FindAll(r => r.GetInt("Id") == id || r.GetInt("Id2") == id))
				{
					linkRow.Delete();
				}
			}
		}

		internal void RaisePropertyChanged(IRecord res, int ptyId)
		{
			if (!IsLoading(res.ResourceId) && ResourceChanged != null)
			{
				ResourceChanged(this, new PropertyEventArgs(res, ptyId));
			}
		}

		/// <summary>
		/// Always adds a new row without checking for an existing one; UpdateProperty is the call
		/// that replaces a value in place.
		/// </summary>
		internal void InsertProperty(IRecord res, int ptyId, object value)
		{
			lock (this)
			{
				StoreRow row = new StoreRow(myPropertyRows);
				row.SetValue("Id", res.ResourceId);
				row.SetValue("PropType", ptyId);
				row.SetValue("PropValue", value);
				row.Save();
			}
		}

		internal void UpdateProperty(IRecord res, int ptyId, object value)
		{
			lock (this)
			{
				StoreRow row = FindPropertyRow(res.ResourceId, ptyId);
				if (row == null)
				{
					// The nested call locks the same object again, which the re-entrant monitor
					// allows.
					InsertProperty(res, ptyId, value);
					return;
				}
				row.SetValue("PropValue", value);
				row.Save();
			}
		}

		internal void DeleteProperty(IRecord res, int ptyId)
		{
			lock (this)
			{
				StoreRow row = FindPropertyRow(res.ResourceId, ptyId);
				if (row != null)
				{
					row.Delete();
				}
			}
		}

		internal Stream OpenBlob(int id, int ptyId)
		{
			lock (this)
			{
				StoreRow row = FindPropertyRow(id, ptyId);
				// Returns null when the property has no row; a stored byte array comes back as a
				// new read-only stream each time.
				return row == null ? null : row.GetBlob("PropValue");
			}
		}

		internal IItemCollection LoadProperties(int id, ItemKind kind)
		{
			lock (this)
			{
				// The kind of each row is found by looking up its property ID, so every row is
				// checked against the registry.
				return new StoreRowSet(myPropertyRows.FindAll(r => r.GetInt("Id") == id && GetPropertyType(r.GetInt("PropType")) == kind));
			}
		}

		internal IItemCollection LoadLinksFrom(int id)
		{
			return SelectLinks("Id", id, "Id2");
		}

		internal IItemCollection LoadLinksTo(int id)
		{
			return SelectLinks("Id2", id, "Id");
		}

		/// <summary>
		/// Keeps the link rows whose column equals the ID and sorts them by the other end; for
		/// example, LoadLinksFrom returns the outgoing links ordered by target ID.
		/// </summary>
		private IItemCollection SelectLinks(string column, int id, string orderColumn)
		{
			lock (this)
			{
				List<StoreRow> rows = myLinkRows.FindAll(r => r.GetInt(column) == id);
				rows.Sort((a, b) => a.GetInt(orderColumn).CompareTo(b.GetInt(orderColumn)));
				return new StoreRowSet(rows);
			}
		}

		internal void InsertLink(int fromId, int toId, int ptyId)
		{
			lock (this)
			{
				// A repeated link is ignored; for an undirected type the reverse pair also counts
				// as a repeat, so with A to B stored, adding B to A does nothing.
				if (FindLinkRow(fromId, toId, ptyId) != null || (!IsDirectedLink(ptyId) && FindLinkRow(toId, fromId, ptyId) != null))
				{
					return;
				}
				StoreRow row = new StoreRow(myLinkRows);
				row.SetValue("Id", fromId);
				row.SetValue("Id2", toId);
				row.SetValue("PropType", ptyId);
				row.Save();
			}
		}

		/// <summary>
		/// Only raises the event; the row itself is written by InsertLink.
		/// </summary>
		internal void OnLinkAdded(IRecord origin, IRecord target, int ptyId)
		{
			if (!IsLoading(origin.ResourceId) && LinkAdded != null)
			{
				LinkAdded(this, new LinkPairEventArgs(origin, target, ptyId));
			}
		}

		internal void OnLinkRemoved(IRecord origin, IRecord target, int ptyId)
		{
			lock (this)
			{
				int linkType = System.Math.Abs(ptyId);
				// A negative ID means the origin is on the reverse side, so the stored row runs
				// from target to origin; for example, -4 looks for the row (target, origin, 4).
				StoreRow row = ptyId < 0 ? FindLinkRow(target.ResourceId, origin.ResourceId, linkType) : FindLinkRow(origin.ResourceId, target.ResourceId, linkType);
				// An undirected link may have been stored either way round, so the other direction
				// is tried as well.
				if (row == null && !IsDirectedLink(linkType))
				{
					row = FindLinkRow(target.ResourceId, origin.ResourceId, linkType);
				}
				if (row != null)
				{
					row.Delete();
				}
			}
			if (!IsLoading(origin.ResourceId) && LinkDeleted != null)
			{
				// The event carries the signed ID as it was passed in, not the absolute type.
				LinkDeleted(this, new LinkPairEventArgs(origin, target, ptyId));
			}
		}

		public IItemCollection GetTypes(string typeName)
		{
			int typeId = GetTypeId(typeName);
			lock (this)
			{
				return new StoreRowSet(myResourceRows.FindAll(r => r.GetInt("Type") == typeId));
			}
		}

		public IItemCollection QueryProperties(int ptyId)
		{
			lock (this)
			{
				// Searches the link rows, not the property rows, for the given property ID.
				return new StoreRowSet(myLinkRows.FindAll(r => r.GetInt("PropType") == ptyId));
			}
		}

		public IItemCollection QueryStringProperties(int ptyId)
		{
			return SelectValues(ptyId, null, null);
		}

		public IItemCollection QueryStringSearch(int ptyId, string value)
		{
			return SelectValues(ptyId, value, value);
		}

		public IItemCollection QueryIntSearch(int ptyId, int value)
		{
			return SelectValues(ptyId, value, value);
		}

		public IItemCollection QueryIntSearch(int ptyId, int from, int to)
		{
			return SelectValues(ptyId, from, to);
		}

		public IItemCollection QueryDateTimeSearch(int ptyId, DateTime value)
		{
			return SelectValues(ptyId, value, value);
		}

		public IItemCollection QueryDateTimeSearch(int ptyId, DateTime from, DateTime to)
		{
			return SelectValues(ptyId, from, to);
		}

		// The property rows of a property, ordered by resource ID; with bounds, those whose value lies between them.
		private IItemCollection SelectValues(int ptyId, IComparable from, IComparable to)
		{
			lock (this)
			{
				// Both bounds are inclusive, and the upper bound is only checked when a lower one
				// is given. For example, bounds 5 and 10 keep values 5 through 10, and a single
				// searched value is passed as both bounds, so only equal values pass.
				List<StoreRow> rows = myPropertyRows.FindAll(r => r.GetInt("PropType") == ptyId
					&& (from == null || (from.CompareTo(r.GetValue("PropValue")) <= 0 && to.CompareTo(r.GetValue("PropValue")) >= 0)));
				rows.Sort((a, b) => a.GetInt("Id").CompareTo(b.GetInt("Id")));
				return new StoreRowSet(rows);
			}
		}

		/// <summary>
		/// These lookups scan their table in order and return the first match, or null when nothing
		/// matches.
		/// </summary>
		private StoreRow FindResourceRow(int id)
		{
			return myResourceRows.Find(r => r.GetInt("Id") == id);
		}

		private StoreRow FindPropertyRow(int id, int ptyId)
		{
			return myPropertyRows.Find(r => r.GetInt("Id") == id && r.GetInt("PropType") == ptyId);
		}

		private StoreRow FindLinkRow(int fromId, int toId, int ptyId)
		{
			return myLinkRows.Find(r => r.GetInt("Id") == fromId && r.GetInt("Id2") == toId && r.GetInt("PropType") == ptyId);
		}
	}
}
