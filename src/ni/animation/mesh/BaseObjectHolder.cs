/*
 * Turns mouse presses and drags on this object into click callbacks for the left and right
 * buttons. A press is recorded only when the object is the Animator of the MeshAnimation found
 * through ServiceLocator. The matching release fires the delegate only if that press flag is still
 * set. A drag step that DDHelper handles clears the left flag, so a drag never also ends in a left
 * click.
 */
using System.Collections.Generic;
using UnityEngine;
using ni.game;
using ni.game.based;
using ni.ui.dragdrop;
using App.Collections;
using App.Data;
using AnimationEditor;
namespace ni.animation.mesh
{
	public class BaseObjectHolder : ni.game.based.BaseObject {
		public VoidCallback myLBClickDelegate;
		public VoidCallback myRBClickDelegate;
        public DragDropHelper DDHelper = new DragDropHelper();
		/// <summary>
		/// Created on the first addSubordinate call, so it stays null while nothing has been added.
		/// </summary>
		private List< BaseObjectHolder > mySubordinates;
		/// <summary>
		/// Set by onMouseDown and read and cleared by onMouseUp. Each button has its own flag, so a
		/// press on one button never completes a click on the other.
		/// </summary>
		private bool myLBWasDown;
		private bool myRBWasDown;

        public void addSubordinate( BaseObjectHolder subordinate ) {
			if( mySubordinates == null ) {
				mySubordinates = new List< BaseObjectHolder >();
			}
			mySubordinates.Add( subordinate );
		}
		protected override void onStopDrag() {
            if( DDHelper.Enabled ) {
                DDHelper.stopDrag();
            }
        }
		
		protected override void onDrag( Vector3 delta, Vector3 mouse ) {
            // When drag reports true, the pending left press is dropped, so the release ends the
            // drag without a click.
            if( DDHelper.Enabled && DDHelper.drag( transform.position, delta, mouse  ) ) {
                myLBWasDown = false;
            } 
		}

		protected override void onMouseDown( bool isRButton = false ) {
			if( ServiceLocator.Instance==null ) {
				return;
			}
			MeshAnimation meshAnimation = ServiceLocator.Instance.GetMember< MeshAnimation >( MeshAnimation.TypeId );
			// Presses on any object that is not the current MeshAnimation's Animator are ignored
			// and leave the flags unchanged.
			if( meshAnimation == null || meshAnimation.Animator != this ) {
				return;
			}
			if( isRButton ) {
				myRBWasDown = true;
			} else {
				myLBWasDown = true;
			}
		}

		protected override void onMouseUp( bool isRButton = false ) {
			// The flag is read and cleared before the service checks, so a release that returns
			// early still drops the stale press.
			bool wasDown;
			if( isRButton ) {
				wasDown = myRBWasDown;
				myRBWasDown = false;
			} else {
				wasDown = myLBWasDown;
				myLBWasDown = false;
			}
			if( ServiceLocator.Instance==null ) {
				return;
			}
			MeshAnimation meshAnimation = ServiceLocator.Instance.GetMember< MeshAnimation >( MeshAnimation.TypeId );
			if( meshAnimation == null || meshAnimation.Animator != this ) {
				return;
			}
			// A release with no recorded press, such as one after a drag, fires nothing.
			if( wasDown ) {
				if( isRButton ) {
					if( myRBClickDelegate != null ) {
						myRBClickDelegate();
					}
				} else {
					if( myLBClickDelegate != null ) {
						myLBClickDelegate();
					}
				}
			}
		}
	}
}
