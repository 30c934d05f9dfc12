/*
 * A UI window that, on every update event, turns its transform with TransformUtils.lookAtWindow,
 * passing 10 as the second argument.
 */
namespace ni.game.tutorial {
	using UnityEngine;
	using UnityEngine.UI;
	using ni.game.logic.features;
	using ni.events;
	using ni.utils;
	using ni.serialization;
	using ni.algo.graph;
	using ni.ai.b3;
	using ni.animation.mesh;
	using ni.game.based;
	using ni.game.gameresources;
	using ni.game.gameresources.events;
	using ni.ui;
	using ni.game.spots;
	using ni.utils.str;
	using App.Math;

	public class FogScreen : UIWindowBaseObject {
		protected override void onUpdateEvent() {
			base.onUpdateEvent();
			TransformUtils.lookAtWindow(transform, 10f);
		}
	}
}
