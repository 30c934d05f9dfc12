/*
 * Action that, for a valid entity whose conditions all pass and whose base-class name field is
 * set, renames it through its NameBinding component and rebinds it with the global descriptors;
 * complete is called synchronously on every path.
 */
using App.Collections;
using App.Data;
using AppGlobals;
using Events;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;

namespace ni.game.logic.actions
{
  public class ChangeObjName : ActionBase
  {
    public ChangeObjName()
    {
    }

    public override ActionBase createInstance()
    {
      return new ChangeObjName();
    }

    public override void loadFromJson(JsonSerializer json)
    {
      base.loadFromJson(json);
    }

    public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
    {
      if (!EntityUtils.isEntityValid(entity))
      {
        complete();
      }
      else
      {
        if (myObjName != null && checkAllConditions(entity))
        {
          NameBinding nameContainer = entity.GetComponentById<NameBinding>(NameBinding.TypeId);
          nameContainer.SetEntityName(entity, myObjName);
          // Rebinding comes after the rename so it sees the entity under its new name.
          Globals.Descriptors.bindEntity(entity);
        }
        complete();
      }
    }
  }
}
