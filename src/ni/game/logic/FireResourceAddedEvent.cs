/*
 * Action that, when processed, broadcasts a ResourcesAddedEvent carrying a list of calculated
 * variables and the entity's world position. loadFromJson fills myVariables from a single string,
 * and process reads that list on each call and then invokes the completion callback so the
 * surrounding action chain can continue.
 */
#region

using App.Collections;
using AppGlobals;
using Events;
using ni.game.logic.actions;
using System.Collections.Generic;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using ni.utils.debug;
using UnityEngine;

#endregion

namespace ni.game.logic
{
    public class FireResourceAddedEvent : ActionBase
    {
        public List<CalcVarBase> myVariables = new List<CalcVarBase>();

        public override ActionBase createInstance()
        {
            return new FireResourceAddedEvent();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            Str variables = json.getStr("variables");

            // The "variables" value is a ';'-separated list of entries in the form first+second.
            // For example, "a+5;b+2" builds two variables, from ("a","5") and from ("b","2"). Only
            // the first two '+' parts of an entry are used.
            Str[] splittedVariables = variables.split(';');

            foreach (Str variable in splittedVariables)
            {
                if (variable.String.Contains("+"))
                {
                    Str[] splittedInfo = variable.split('+');
                    CalcVarBase newVariable = CalcVarBase.createFromStringValue(splittedInfo[0], splittedInfo[1].String);
                    
                    // Parsed variables are appended without clearing the list, so loading twice
                    // into one instance accumulates entries.
                    myVariables.Add(newVariable);
                }
                else
                {
                    // An entry without '+' is logged and skipped, and parsing continues with the
                    // next entry.
                    NIDebug.LogError("WRONG VARIABLE FORMAT!");
                }
            }
        }

        public override void process(ni.game.logic.features.FeatureBase feature, Events.Entity entity, VoidCallback complete)
        {
            // No event is sent when nothing was parsed or the entity is no longer alive. The
            // position is read from the transform of the TransformController's BaseObject.
            if (myVariables.Count > 0 && entity.isAlive())
            {
                Globals.Events.fireEvent(new ResourcesAddedEvent(myVariables, entity.GetComponentById<TransformController>(TransformController.TypeId).BaseObject.transform.position));
            }

            // complete is called whether or not the event fired, so skipping never stalls the
            // caller.
            complete();
        }
    }
}
