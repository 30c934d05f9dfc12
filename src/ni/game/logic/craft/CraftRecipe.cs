/*
 * Loads a crafting recipe from JSON and runs it as a whole. unSerialize reads the name, type and
 * minimum level, then builds one FeatureBase per entry in "features". A feature named "craft" also
 * supplies the recipe's cost list and, through its change-variables action, the product list.
 * completeCraft first checks that every feature can act, and only then lets each one spend and run
 * its actions before firing CraftCompleteEvent. The event classes at the end carry either a recipe
 * or a recipe name to listeners.
 */
using System;
using System.Collections.Generic;
using AppGlobals;
using ni.events;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.calc;
using ni.utils.str;

namespace ni.game.logic.craft
{
    public class CraftRecipe : ISerializable
    {
        /// <summary>
        /// Key matched against feature names to find the feature that holds the recipe's cost and
        /// product.
        /// </summary>
        private static readonly Str str_craft = Str.create("craft");

        private List<FeatureBase> myFeatures = new List<FeatureBase>();
        /// <summary>
        /// Stay empty unless unSerialize finds a feature named "craft", which replaces both lists.
        /// </summary>
        private List<CalcVarBase> myCost = new List<CalcVarBase>();
        private List<CalcVarBase> myTargetResources = new List<CalcVarBase>();
        private Str myName;
        private Str myType;
        private int myMinLevel;
        private bool myIsOpenByUser;

        public CraftRecipe()
        {
        }

        public Str getName()
        {
            return myName;
        }

        public Str getType()
        {
            return myType;
        }

        public int getMinLevel()
        {
            return myMinLevel;
        }

        public bool isAvailable(int accessLevel)
        {
            // A user-opened recipe ignores the level. Otherwise, with minLevel 5, access level 5
            // passes and access level 4 fails.
            return isOpenByUser() || getMinLevel() <= accessLevel;
        }

        public bool isOpenByUser()
        {
            return myIsOpenByUser;
        }

        public void setIsOpenByUser(bool isOpen)
        {
            myIsOpenByUser = isOpen;
        }

        public void unSerialize(JsonSerializer jsonCraft)
        {
            myName = jsonCraft.getStr("recipe");
            myType = jsonCraft.getStr("type");
            // A missing "minLevel" gives 0, so any access level of 0 or more makes the recipe
            // available.
            myMinLevel = jsonCraft.getInt("minLevel", 0);
            JsonSerializer.Array f_Features = jsonCraft.getArray("features");
            for (int i = 0; i < f_Features.size(); i++)
            {
                JsonSerializer f_FeaturesJson = f_Features.getItem(i);
                FeatureBase f_Feature = FeatureFabric.loadFromJson(f_FeaturesJson);
                myFeatures.Add(f_Feature);
                // If several features carry this name, the last one read decides cost and product,
                // because each match overwrites both lists.
                if(f_Feature.getName() == str_craft)
                {
                    myCost = f_Feature.getCost();
                    ChangeVariablesAction f_CA = f_Feature.getActionByType(SystemStrings.str_changeVariables) as ChangeVariablesAction;
                    // The product is the action's own variable list, held by reference rather than
                    // built here.
                    myTargetResources = f_CA.myVariables;
                }
            }
        }

        public void serialize(JsonSerializer serializer)
        {
           
        }

        public bool completeCraft()
        {
            // Every feature is checked before any spends, so a recipe that fails leaves nothing
            // spent and returns false.
            if(canBeCompletedCraft())
            {
                for(int i=0; i<myFeatures.Count; i++)
                {
                    FeatureBase f_Def = myFeatures[i];
                    f_Def.canDoActionsAndSpend();
                    // Features run in JSON order, each spending and then acting with no entity and
                    // no second argument, before the completion event is fired.
                    f_Def.doActions(null, null);
                }
                Globals.Events.fireEvent(new CraftCompleteEvent(this));
                return true;
            }
            return false;
        }

        public bool canBeCompletedCraft()
        {
            // With no features the loop is skipped and the recipe counts as completable.
            for (int i = 0; i < myFeatures.Count; i++)
            {
                FeatureBase f_Def = myFeatures[i];
                if(!f_Def.canDoActions())
                {
                    return false;
                }
            }
            return true;
        }

        public List<CalcVarBase> getCraftCost()
        {
            return myCost;
        }

        public List<CalcVarBase> getCraftProduct()
        {
            return myTargetResources;
        }
    }

    /// <summary>
    /// Unlike the other events, this one identifies the recipe by a plain string name rather than
    /// by the object.
    /// </summary>
    public class CraftRecipeOpenEvent : AbstractEvent
    {
        public string myCraftRecipeName;

        public CraftRecipeOpenEvent(string craftRecipeName)
        {
            myCraftRecipeName = craftRecipeName;
		}
    }

    public class CraftCompleteEvent : AbstractEvent
    {
        public CraftRecipe myCraftRecipe;

        public CraftCompleteEvent(CraftRecipe craftRecipe)
        {
            myCraftRecipe = craftRecipe;
        }
    }

    public class CraftRecipeTimeToUseEvent : AbstractEvent
    {
        public CraftRecipe RECIPE;

        public CraftRecipeTimeToUseEvent(CraftRecipe recipe)
        {
            RECIPE = recipe;
        }
    }
}
