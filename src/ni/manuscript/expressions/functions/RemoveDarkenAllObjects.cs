/*
 * Undoes DarkenAllObjects by creating a PrimaryTicker job for each entity that has a
 * RendererReference; each job removes that entity's darkening. A last job then clears
 * TutorialManager.isDarkenMode and fires DarkenEvent(false). The expression returns true once the
 * jobs are created.
 */
using UnityEngine;

using AppGlobals;

using C = App.Data;
using D = Events;
using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class RemoveDarkenAllObjects : BaseFunctionExpression {
        public RemoveDarkenAllObjects() : base("removeDarkenAllObjects") {}

        public override S.IManuscriptExpression create() {
            return new RemoveDarkenAllObjects();
        }

        /// <summary>
        /// Taking the entity as a parameter gives each job's closure its own entity, rather than
        /// sharing the loop index.
        /// </summary>
        private VoidAction createJob(D.Entity entity) {
            return new VoidAction(() => {
                ni.utils.EntityUtils.removeDarken(entity);
            });
        }

        public override bool execute(Manuscript script, float deltaTime) {
            var views = Globals.Text.GetGroup(Globals.Text.AllOf(new System.Type[]{typeof(C.RendererReference)}).GetMatcher());
            for(int i = 0; i < views.Count(); i++) {
                Globals.PrimaryTicker.CreateJob(0, createJob((D.Entity)views.Get(i).GetTail()), "123", false, 0);
            }
            // This job is created after all the per-entity jobs, so the flag and event are queued
            // behind the colour resets.
            Globals.PrimaryTicker.CreateJob(0, new VoidAction(() => {
                ni.game.tutorial.TutorialManager.isDarkenMode = false;
                Globals.Events.fireEvent<DarkenEvent>(new DarkenEvent(false));
            }), "123", false, 0);
            
            // Completion means only that the jobs were scheduled; the visual changes are made by
            // the jobs themselves.
            return true;
        }
    }
}
