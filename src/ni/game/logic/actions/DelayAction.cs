/*
 * Action that, when its conditions pass, completes after a delay scheduled on
 * Globals.SecondaryTicker, and at once when they fail. A nonzero deltaTime makes the wait random
 * between time − deltaTime and time + deltaTime; e.g. time 1000 and deltaTime 200 give 800 to
 * 1200.
 */
using App.Collections;
using AppGlobals;
using Events;
using ni.serialization;
using ni.utils;
using UnityEngine;

namespace ni.game.logic.actions
{
	using features;

	public class DelayAction : ActionBase
	{
		private int myTime;
		private int myDeltaTime;

		public DelayAction(int time = 0)
		{
			myTime = time;
		}

		public override ActionBase createInstance()
		{
			return new DelayAction();
		}

		public override void loadFromJson(JsonSerializer actionJson)
		{
			base.loadFromJson(actionJson);
			myTime = actionJson.getInt("time", 0);
			myDeltaTime = actionJson.getInt("deltaTime", 0);
		}

		public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
		{
			if (checkAllConditions(entity))
			{
				if (myDeltaTime != 0)
				{
					Globals.SecondaryTicker.CreateRandomDelayJob(myTime - myDeltaTime, myTime + myDeltaTime, () => { complete(); },
						"delayAction");
				}
				else
				{
					Globals.SecondaryTicker.CreateJob(myTime, () => { complete(); }, "delayAction", false, 0);
				}
			}
			else
			{
				complete();
			}
		}
	}
}
