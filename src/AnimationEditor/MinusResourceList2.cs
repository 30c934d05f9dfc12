/*
 * Keeps the resources of one list that are absent from a second, excluded list. Populate fills it
 * once, then four handlers track both inputs. Source adds enter unless excluded, and excluded
 * removals re-enter only if the source still holds them. Disposing this list disposes both inputs.
 */
using App.Caching;
using App.Data;

namespace AnimationEditor
{
  internal class MinusResourceList2 : ResourceList
  {
    private ResourceList source;
    private ResourceList excluded;

    internal MinusResourceList2(ResourceList source, ResourceList excluded) : base(source.IsInitialized() || excluded.IsInitialized())
    {
      this.source = source;
      this.excluded = excluded;
      Populate();
      source.AddResourceAdded(new TileHandler(this.OnSourceAdded));
      source.AddResourceRemoved(new TileHandler(this.OnSourceRemoved));
      excluded.AddResourceAdded(new TileHandler(this.OnExcludedAdded));
      excluded.AddResourceRemoved(new TileHandler(this.OnExcludedRemoved));
    }

    public override void DisposeCore(bool disposing)
    {
      if (disposing)
      {
        source.Dispose();
        excluded.Dispose();
      }
      base.DisposeCore(disposing);
    }

    private void Populate()
    {
      // The source is locked so it cannot change while it is being enumerated.
      lock (source)
      {
        foreach (IRecord record in source)
        {
          if (excluded.FindIndex(record) == -1)
          {
            AddResource(record);
          }
        }
      }
    }

    private void OnSourceAdded(object sender, ResourceIdEventArgs args)
    {
      if (excluded.FindIndex(args.Resource) == -1)
      {
        AddResource(args.Resource);
      }
    }

    private void OnSourceRemoved(object sender, ResourceIdEventArgs args)
    {
      UpdateResourceIndex(args.Resource);
    }

    /// <summary>
    /// Both an add to the excluded list and a removal from the source hand the resource to
    /// UpdateResourceIndex.
    /// </summary>
    private void OnExcludedAdded(object sender, ResourceIdEventArgs args)
    {
      UpdateResourceIndex(args.Resource);
    }

    private void OnExcludedRemoved(object sender, ResourceIdEventArgs args)
    {
      // A resource leaving the excluded list comes back only when the source still holds it.
      if (source.FindIndex(args.Resource) >= 0)
      {
        AddResource(args.Resource);
      }
    }

    protected internal override string GetKindName()
    {
      return "MinusResourceList( " + source.GetKindName() + " " + excluded.GetKindName() + " )";
    }
  }
}
