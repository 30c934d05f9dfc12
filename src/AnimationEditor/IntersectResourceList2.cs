/*
 * Keeps a live intersection: the resources found in every source list, starting with two and
 * growing through AddSource. The constructor computes the first result while both lists are
 * locked. It then hooks each source's added and removed events so later changes flow through the
 * handlers. When the sorts match, the stored arrays are intersected directly and this list
 * inherits the comparer. Otherwise sorted copies are intersected. Disposing this list also
 * disposes every source.
 */
using System;
using System.Text;
using App.Caching;
using App.Collections;
using App.Data;
using AppGlobals;

namespace AnimationEditor
{
  internal class IntersectResourceList2 : ResourceList
  {
    private ResourceList[] sources;

    /// <summary>
    /// The base is built initialized when either input is initialized.
    /// </summary>
    internal IntersectResourceList2(ResourceList first, ResourceList second) : base(first.IsInitialized() || second.IsInitialized())
    {
      sources = new ResourceList[2]
      {
        first,
        second
      };
      using (new LockPair(first, second))
      {
        // IntArrayList.Intersect needs both inputs ordered the same way, so only lists with a
        // shared sort skip the copy-and-sort path.
        if (ResourceList.HaveSameSort(first, second))
        {
          resources = IntArrayList.Intersect(first.GetResourceStore(), second.GetResourceStore(), first.GetComparer());
          sortSpec = (ResourceList.SortSpec)first.GetComparer();
        }
        else
        {
          resources = IntersectUnsorted(first.GetResourceStore(), second.GetResourceStore());
        }
      }
      foreach (IDataTable source in sources)
      {
        source.AddResourceAdded(new TileHandler(this.OnSourceResourceAdded));
        source.AddResourceRemoved(new TileHandler(this.OnSourceResourceRemoved));
      }
    }

    public override void DisposeCore(bool disposing)
    {
      if (disposing)
      {
        foreach (IDataTable source in sources)
        {
          source.Dispose();
        }
      }
      base.DisposeCore(disposing);
    }

    /// <summary>
    /// Grows the sources array by one slot, narrows the current resources to those the new list
    /// also holds, and hooks its events. If this list was not initialized but the new one is, this
    /// list subscribes its own events so it becomes live too.
    /// </summary>
    internal void AddSource(ResourceList list)
    {
      ResourceList[] extended = new ResourceList[sources.Length + 1];
      Array.Copy(sources, 0, extended, 0, sources.Length);
      extended[sources.Length] = list;
      sources = extended;
      using (new LockPair(this, list))
      {
        if (ResourceList.HaveSameSort(this, list))
        {
          resources = IntArrayList.Intersect(resources, list.GetResourceStore(), GetComparer());
        }
        else
        {
          resources = IntersectUnsorted(resources, list.GetResourceStore());
        }
        list.AddResourceAdded(new TileHandler(this.OnSourceResourceAdded));
        list.AddResourceRemoved(new TileHandler(this.OnSourceResourceRemoved));
        if (!IsInitialized() && list.IsInitialized())
        {
          this.SubscribeEvents();
        }
      }
    }

    /// <summary>
    /// Sorting clones leaves both callers' stores in their own order. The result is in plain
    /// numeric order.
    /// </summary>
    private static IntArrayList IntersectUnsorted(IntArrayList first, IntArrayList second)
    {
      IntArrayList firstCopy = (IntArrayList)first.Clone();
      IntArrayList secondCopy = (IntArrayList)second.Clone();
      firstCopy.Sort();
      secondCopy.Sort();
      return IntArrayList.Intersect(firstCopy, secondCopy);
    }

    /// <summary>
    /// A resource added to one source joins the result only when every other source already
    /// contains it, and the first source lacking it ends the check. For example, with three
    /// sources, an add to the first that the second holds but the third lacks is ignored.
    /// </summary>
    private void OnSourceResourceAdded(object sender, ResourceIdEventArgs args)
    {
      IDataTable source = (IDataTable)sender;
      for (int index = 0; index < sources.Length; index++)
      {
        ResourceList list = sources[index];
        if (list == source)
        {
          continue;
        }
        if (!list.ContainsResource(args.Resource))
        {
          return;
        }
      }
      this.AddResource(args.Resource);
    }

    private void OnSourceResourceRemoved(object sender, ResourceIdEventArgs args)
    {
      if (this.ContainsResource(args.Resource))
      {
        this.UpdateResourceIndex(args.Resource);
      }
    }

    /// <summary>
    /// Returns true only when all sources are filtered; the first unfiltered source gives false.
    /// </summary>
    protected internal override bool IsFiltered()
    {
      for (int index = 0; index < sources.Length; index++)
      {
        if (!sources[index].IsFiltered())
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// A record is rejected as soon as any filtered source cannot find it. Unfiltered sources are
    /// not consulted, and only records passing every filtered source reach the base lookup.
    /// </summary>
    protected internal override int FindIndex(IRecord record)
    {
      for (int index = 0; index < sources.Length; index++)
      {
        ResourceList list = sources[index];
        if (list.IsFiltered() && list.FindIndex(record) == -1)
        {
          return -1;
        }
      }
      return base.FindIndex(record);
    }

    protected internal override string GetKindName()
    {
      // With sources named A and B this gives "IntersectResourceList( A B )".
      StringBuilder builder = new StringBuilder("IntersectResourceList( ");
      ResourceList[] lists = sources;
      foreach (ResourceList list in lists)
      {
        builder.Append(list.GetKindName());
        builder.Append(" ");
      }
      builder.Append(")");
      return builder.ToString();
    }
  }
}
