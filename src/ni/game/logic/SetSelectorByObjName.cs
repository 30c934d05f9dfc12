/*
 * Game-logic action that adds or removes selectors, under its own selector name, on every entity
 * matching a configured object name and on every entity with a configured role, then signals
 * completion.
 */
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;
using System.Collections.Generic;
using App.Collections;
using App.Data;
using AppGlobals;
using Events;

namespace ni.game.logic
{
	public class SetSelectorByObjName : ActionBase
	{
		public static readonly Str str_SetSelectorByObjName = Str.create("SetSelectorByObjName");
		/// <summary>
		/// Read from JSON "isSelect" with a default of true; false makes process remove selectors
		/// instead of adding them.
		/// </summary>
		private bool isSelect = true;
		private Str myRoleName;

		public override ActionBase createInstance()
		{
			return new SetSelectorByObjName();
		}

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			isSelect = json.getBool("isSelect", true);
			myRoleName = json.getStr("roleName");
		}

		public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
		{
			// Both lookups can run in the same call, so an entity matched by both name and role is
			// handled twice. The duplicate add is ignored because addObjectSelector skips owners
			// that already have a selector.
			if (!string.IsNullOrEmpty(myObjName.String))
			{
				List<Entity> list = NameBinding.GetEntitiesByName(myObjName);
				for (int i = 0; i < list.Count; i++)
				{
					Entity item = list[i];
					if (isSelect)
					{
						ObjectSelector.addObjectSelector(str_SetSelectorByObjName, item);
					}
					else
					{
						ObjectSelector.removeObjectSelector(str_SetSelectorByObjName, item);
					}
				}
			}
			if (!Str.isNullOrEmpty(myRoleName))
			{
				List<Entity> list = Globals.Descriptors.getEntitiesWithRole(myRoleName);
				for (int i = 0; i < list.Count; i++)
				{
					Entity item = list[i];
					if (isSelect)
					{
						ObjectSelector.addObjectSelector(str_SetSelectorByObjName, item);
					}
					else
					{
						ObjectSelector.removeObjectSelector(str_SetSelectorByObjName, item);
					}
				}
			}
			// complete is called right away whether or not any entity matched; selector creation
			// itself is not awaited.
			complete();
		}
	}
}
