/*
 * Holds the resources linked from one resource through one property, optionally only those of one
 * target type. The caller supplies the initial ids. When live, link added and deleted events from
 * the shared store keep the list current, each one first passing IsMatchingLink.
 */
using App.Caching;
using App.Collections;
using App.Data;

namespace AnimationEditor
{
  internal class LinkedResourceList2 : ResourceList
  {
    private ResourceStore manager;
    private int resourceId;
    private int targetTypeId;
    private int propertyId;
    private int reversePropertyId;

    internal LinkedResourceList2(Resource resource, int targetTypeId, int propertyId, bool live, bool directed, IntArrayList ids) : base(live)
    {
      resourceId = resource.ResourceId;
      manager = ResourceStore.GetInstance();
      if (live)
      {
        manager.LinkAdded += new ItemEventHandler(this.OnLinkAdded);
        manager.LinkDeleted += new ItemEventHandler(this.OnLinkDeleted);
      }
      this.propertyId = propertyId;
      // An undirected view of a directed property also accepts the negated id, so links reported
      // with either sign match. For example, property 5 also accepts -5.
      reversePropertyId = propertyId;
      if (!directed && manager.IsDirectedLink(this.propertyId))
      {
        reversePropertyId = -propertyId;
      }
      this.targetTypeId = targetTypeId;
      if (ids != null)
      {
        // A target type of -1 means no type filter, so every id is added. Otherwise each id is
        // checked against the target type while ids is locked against change during the loop.
        if (this.targetTypeId == -1)
        {
          AddResources(ids);
        }
        else
        {
          lock (ids)
          {
            foreach (int id in ids)
            {
              if (manager.GetResourceTypeId(id) == this.targetTypeId)
              {
                AddResourceById(id);
              }
            }
          }
        }
      }
      sortSpec = new ResourceList.SortSpec(this, "ID", true);
    }

    public override void Dispose()
    {
      manager.LinkAdded -= new ItemEventHandler(this.OnLinkAdded);
      manager.LinkDeleted -= new ItemEventHandler(this.OnLinkDeleted);
    }

    private void OnLinkAdded(object sender, LinkPairEventArgs args)
    {
      // The containment check keeps a second link to the same target from adding it twice.
      if (IsMatchingLink(args) && !ContainsResource(args.Target))
      {
        AddResource(args.Target);
      }
    }

    private void OnLinkDeleted(object sender, LinkPairEventArgs args)
    {
      if (IsMatchingLink(args) && ContainsResource(args.Target))
      {
        UpdateResourceIndex(args.Target);
      }
    }

    /// <summary>
    /// A link matches when it starts at this list's resource, uses either property id, and its
    /// target has the wanted type or no type is set.
    /// </summary>
    private bool IsMatchingLink(LinkPairEventArgs args)
    {
      bool result = false;
      if (args.Source.ResourceId == resourceId)
      {
        if (args.PropertyId == propertyId || args.PropertyId == reversePropertyId)
        {
          result = targetTypeId == -1 || targetTypeId == args.Target.TypeId;
        }
      }
      return result;
    }

    protected internal override string GetKindName()
    {
      return "LinkedResourceList(" + resourceId + "," + manager.GetPropertyName(propertyId) + "," + targetTypeId + ")";
    }
  }
}
