/*
 * A mesh object that shows the tutorialarrow mesh at 0.6 scale and, once setup is called, slides
 * back and forth along its right axis without end.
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
	using ni.utils.str;
	using EditorFactories;
	using Events;

	public class TutorialArrow : MeshAnimatorObject  {
		private static readonly Str str_tutorialarrow = Str.create( "tutorialarrow" );
		protected override void onCreated() {
			base.onCreated();
			this.setMesh( str_tutorialarrow );
			this.transform.localScale = new Vector3( .6f, .6f, 1f );
		}

		public void setup( float distance ) {
			// The start position is captured once; each tween step sets the position to it plus
			// the tween value along transform.right.
			Vector3 position = transform.position;
			// The two tweens run between 0 and distance in opposite directions, and the looping
			// sequence plays them one after the other.
			IDisposableHandle[] tweens = new IDisposableHandle[] {
				new FloatTween(
					1f,
					0f,
					distance,
					EaseCurves2.EaseInOut,
					new ObjectAction( ( value ) => {
						float floatValue = ( float )value;
						transform.position = position + transform.right * floatValue;
					} ), false
				),
				new FloatTween(
					1f,
					distance,
					0f,
					EaseCurves2.EaseInOut,
					new ObjectAction( ( value ) => {
						float floatValue = ( float )value;
						transform.position = position + transform.right * floatValue;
					} ), false
				)
			};
			var tween1 = EditorFactories.TweenManager.AddTween( new TweenSequence( tweens, false ).SetLoop( true ) );
			// The looping tween is destroyed together with the arrow.
			this.addDestroyHandler( new HookHandler( () => { tween1.destroy( false ); } ) );
		}
	}
}
