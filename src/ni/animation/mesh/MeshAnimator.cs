/*
 * Base mesh animator that keeps the name, playing and pause flags, part type, bounds, collider and
 * renderer holder shared by concrete animators. Most sequence, frame, part and reference methods
 * are virtual stubs that return null, zero or empty values, and subclasses are expected to fill
 * them in. For composites, getAABB merges the boxes of the child parts. The frame helpers map
 * myBounds through a TransformController's scale and position. Click and drag listeners are
 * written into the inherited delegate fields that BaseObjectHolder invokes. addCollider and
 * removeCollider pair the collider with hover and update registration.
 */
using System.Collections.Generic;
using UnityEngine;
using ni.game;
using ni.game.based;
using ni.serialization;
using ni.utils;
using ni.utils.material;
using ni.utils.str;
using App.Collections;
using App.Caching;
using App.Math;
using AppGlobals;
using Events;
namespace ni.animation.mesh {
public class MeshAnimator : BaseObjectHolder {
	private static readonly Str str_noname = Str.create("<noname>");
	public MeshAnimatorPatch myBaseObjectHolderApplier;
	public static readonly Str str_splineAnimator = Str.create("splineAnimator");
	public static readonly Str str_meshAnimator = Str.create("meshAnimator");
	protected Str myName = str_noname;
	protected bool myPlaying = true;
	protected int myIdleSequence = -1;
	protected PartTypeEnum myPartType;
	private int mySequenceFrameCount;
	protected int myDefaultSequence;
	protected int myCurrentCamera = 6;
	protected MeshCollider myCollider;
	protected HashMap<Str,MeshAnimator> myReferences = new HashMap<Str,MeshAnimator>();
	public bool myGameplayTime;
	protected Bounds myBounds;
	private bool myIsComposite;
	public UnorderedList<KeyFrameCommand> myCommands;
	private bool myPause;
	protected RendererHolder myRendererHolder;
	private bool myVisible = true;
	private bool myEnabled=true;
	protected List<SequencePart> myUpParts;
	public RendererHolder RendererHolder {
		get {
			return myRendererHolder;
		}
	}
	public PartTypeEnum PartType {
		get {
			return myPartType;
		}
		set {
			myPartType = value;
			// Tech part types are hidden by setting alpha to zero. myRendererHolder must already
			// be assigned before this setter runs.
			if( AnimatorRegistry.isTechPartType( myPartType ) ) {
				myRendererHolder.setAlpha( 0.0f );
			}
		}
	}
	public int SequenceFrameCount { 
		get { 
			return mySequenceFrameCount;
		}
		set { 
			mySequenceFrameCount = value;
		}
	}
	public bool Pause { 
		get { 
			return myPause;
		}
		set { 
			myPause = value;
		}
	}
	public bool Visible {
		get {
			return myVisible;
		}
		set {
			myVisible = value;
			// Both Visible and setEnabled end in the same _sys_setEnabled hook, so an override can
			// combine the two flags.
			_sys_setEnabled();
		}
	}
	protected bool isComposite() {
		return myIsComposite;
	}
	public void _sys_setComposite( bool isComposite ) {
		myIsComposite = isComposite;
	}
	public void setEnabled( bool isEnabled ) {
		myEnabled = isEnabled;
		// Before addCollider has run, there is no collider, so only the flag changes.
		if( myCollider != null ) {
			myCollider.enabled = myEnabled;
		}
		_sys_setEnabled();
	}
	public bool isEnabled() {
		return myEnabled;
	}
	protected virtual void _sys_setEnabled( ) {
	}
	public virtual Str getAnimatorType() {
		return null;
	}
	public virtual Bounds recalculateBounds() {
		myBounds = new Bounds();
		return myBounds;
	}
	public virtual Vector3 getAABBSize() {
		Bounds bounds = getAABB();
		return bounds.max - bounds.min;
	}
	public virtual Vector3 getBoundsSize() {
		Bounds bounds = recalculateBounds();
		return bounds.max - bounds.min;
	}
	public override Bounds getAABB() {
		// For composites, the box is the x/y union of every non-tech part's AABB shifted by that
		// part's position. For example, a part at x=2 with local bounds -1..3 covers 1..5. z is
		// always 0. If no part is counted, min stays float.MaxValue and max stays float.MinValue.
		// Non-composites return the inherited myAABB unchanged.
		if( myIsComposite ) {
			List<SequencePart> v = getParts();
			float minX = float.MaxValue;
			float minY = float.MaxValue;
			float maxX=float.MinValue;
			float maxY=float.MinValue;
			for( int i= 0; i < v.Count; ++ i ) {
				MeshAnimator part = v[ i ].mySequencePart;
				if( !AnimatorRegistry.isTechPartType( part.PartType ) ) {
					Vector3 pos = part.TransformDataComponent.GetPosition();
					Bounds bounds = part.getAABB();
					float min_x = pos.x + bounds.min.x;
					float max_x = pos.x + bounds.max.x;
					float min_y = pos.y + bounds.min.y ;
					float max_y = pos.y + bounds.max.y;
					if( minX > min_x ) {
						minX = min_x;
					}
					if( maxX < max_x ) {
						maxX = max_x;
					}
					if( minY > min_y ) {
						minY = min_y;
					}
					if( maxY < max_y ) {
						maxY = max_y;
					}
				}
			}
			// Stored in myAABB, so later callers of the inherited field see the merged box.
			myAABB = new Bounds();
			myAABB.min = new Vector3( minX, minY, 0.0f ) ;
			myAABB.max = new Vector3( maxX, maxY, 0.0f );
		}
		return myAABB;
	}
    public virtual void setCameraIndex( int cameraIndex ) {
    }
	public virtual int getCameraIndex() {
		return myCurrentCamera;
	}
	public virtual Str getSequenceName( int sequenceIndex ) {
		return Str.Empty;
	}
	public virtual Sequence getSequence( Str sequenceName ) {
		return null;
	}
	/// <summary>
	/// A single list shared by every animator that does not override getParts.
	/// </summary>
	private static List<SequencePart> EMPTY = new List<SequencePart>();
	protected override void onDestroyEvent() {
		// The renderer's shared material is released before base teardown. This needs
		// myRendererHolder and its Renderer to be set.
		MaterialUtils.freeMaterialHSBA( myRendererHolder.Renderer.sharedMaterial );
		base.onDestroyEvent();
	}
	public void setName( Str name ) {
		myName = name;
	}
	public Str getName() {
		return myName;
	}
	public virtual UnorderedList<Str> getSequences() {
		return null;
	}
	public virtual Str getCurrentSequenceName( bool getMainSequenceName = false ) {
		return null;
	}
	public virtual int setSequence( Str sequenceName, bool forceSwitching=false ) {
		return 0;
	}
	public virtual void setSequence( int sequenceIndex, bool forceSwitching=false ) {
	}
	public virtual int getSequenceIndex( Str sequenceName ) {
		return 0;
	}
	public virtual Sequence getCurrentSequence() {
		return null;
	}
	public virtual int getCurrentSequenceIndex() {
		return 0;
	}
	public virtual int getCurrentSequenceFPS() {
		return 0;
	}
	public virtual void setCurrentSequenceFPS( int fps ) {
	}
	public virtual void setSequenceFPS( Str sequenceName, int fps ) {
	}
	public virtual void setInSequenceLength( Str sequenceName, int time ) {
	}
	public virtual void setOutSequenceLength( Str sequenceName, int time ) {
	}
	public int getDefaultSequence() {
		return myDefaultSequence;
	}
	public bool isPlaying() {
		return myPlaying;
	}
	public void play() {
		myPlaying = true;
	}
	/// <summary>
	/// The base version only clears the playing flag and never calls endOfAnimation.
	/// </summary>
	public virtual void stop( VoidCallback endOfAnimation=null ) {
		myPlaying = false;
	}
	public void setPlaying( bool isPlaying ) {
		myPlaying = isPlaying;
	}
	public virtual void setEndAnimationHook( VoidCallback endOfAnimation ) {
	}
	public virtual void setFrame( int frameIndex ) {
	}
	public virtual int getCurrentSequenceFrame() {
		return 0;
	}
	public virtual void update( float deltaTime, float gameplayDeltaTime ) {
	}
	public virtual float getCurrentSequenceFrameTime() {
		return 0.0f;
	}
    public void setLBClickListener( VoidCallback clickDelegate ) {
        myLBClickDelegate = clickDelegate;
    }
    public void addLBClickListener( VoidCallback clickDelegate ) {
        // The add and remove calls combine delegates, while setLBClickListener replaces the whole
        // chain.
        myLBClickDelegate += clickDelegate;
    }
    public void removeLBClickListener( VoidCallback clickDelegate ) {
        myLBClickDelegate -= clickDelegate;
    }
    public void setRBClickListener( VoidCallback clickDelegate ) {
        myRBClickDelegate = clickDelegate;
    }
    public void enableDD( bool enableDragDrop ) {
        DDHelper.Enabled = enableDragDrop;
    }
    public void setDDListeners( VoidCallback startDD, ni.ui.dragdrop.DragDropHelper.DragDelegate dragDD, VoidCallback stopDD ) {
        DDHelper.myStartDragDelegate = startDD;
        DDHelper.myDragDelegate = dragDD;
        DDHelper.myStopDragDelegate = stopDD;
    }
    public virtual Collider getCollider() {
        // An existing MeshCollider is reused if one is present. Cooking options are reset to None
        // on each call.
        MeshCollider v = TransformUtils.GetOrAddComponent< MeshCollider >( this );
        v.cookingOptions = MeshColliderCookingOptions.None;
        
		return v;
	}
	public virtual void addCollider( BaseObject listener=null ) {
        // On the first call, the collider is created through the virtual getCollider. Later calls
        // keep it and call updateCollider instead. Every call then registers hover and updates
        // again.
        if( myCollider == null ) {
            myCollider = getCollider() as MeshCollider;
        } else {
            this.updateCollider();
        }
		registerHoverCollider( myCollider, listener );
        registerForUpdates();
    }
	public virtual void updateCollider() {
	}
	public virtual void removeCollider() {
		clearHoverCollider();
        unRegisterForUpdates();
        // Clearing the reference makes the next addCollider go through getCollider again.
        myCollider = null;
    }
	public virtual void addReferencePart( Str referenceName, MeshAnimator part ) {
	}
	public virtual void removeReferencePart( Str referenceName) {
	}
	public virtual MeshAnimator getReferencePart( Str referenceName) {
		return null;
	}
	public virtual List<SequencePart> getParts() {
		return EMPTY;
	}
	public virtual MeshAnimator getPart( Str sequenceName ) {
		return null;
	}
	public virtual void addPart( Str partName, MeshAnimator part, Vector3 localPosition, PartTypeEnum partType = PartTypeEnum.normal, bool independent = false ) {
	}
	public virtual void removePart( MeshAnimator part ) {
	}
	public virtual MeshAnimator getShadow( ) {
		return null;
	}
	public virtual void _unSerialize( JsonSerializer serializer, Str specificSequence = null ) {
	}
	/// <summary>
	/// A negative scale mirrors the box, so min and max swap. For example, with bounds -1..3 and
	/// scaleX -2, the max is -1*-2=2 and the min is 3*-2=-6. A scale of 0 takes the mirrored branch
	/// and gives 0.
	/// </summary>
	public float getBoundsMaxX( TransformController tdc ) {
		if( tdc.GetScaleX() > 0.0f ) {
			return myBounds.max.x  * tdc.GetScaleX();
		}
		return myBounds.min.x* tdc.GetScaleX();
	}
	public float getBoundsMaxY( TransformController tdc ) {
		if( tdc.GetScaleY() > 0.0f ) {
			return myBounds.max.y * tdc.GetScaleY();
		}
		return myBounds.min.y * tdc.GetScaleY();
	}
	public float getBoundsMinX( TransformController tdc ) {
		if( tdc.GetScaleX() > 0.0f ) {
			return myBounds.min.x * tdc.GetScaleX();
		}
		return myBounds.max.x * tdc.GetScaleX();
	}
	public float getBoundsMinY( TransformController tdc ) {
		if( tdc.GetScaleY() > 0.0f ) {
			return myBounds.min.y * tdc.GetScaleY();
		}
		return myBounds.max.y * tdc.GetScaleY();
	}

	/// <summary>
	/// The frame edges are the transform position plus the scaled bounds from the helpers above.
	/// </summary>
	public float getFrameRightX( TransformController tdc ) {
		return tdc.PositionX + getBoundsMaxX( tdc );
	}
	public float getFrameLeftX( TransformController tdc ) {
		return tdc.PositionX + getBoundsMinX( tdc );
	}
	public float getFrameTopY( TransformController tdc ) {
		return tdc.PositionY + getBoundsMaxY( tdc );
	}
	public float getFrameCenterX( TransformController tdc) {
		float maxx = getBoundsMaxX( tdc );
		float minx = getBoundsMinX( tdc );
		// The center is the right edge minus half the width. With PositionX 10, max 2 and min -6,
		// this gives 10+2-4=8.
		return tdc.PositionX + maxx - (maxx - minx) / 2;
	}
	public float getFrameCenterY( TransformController tdc ) {
		float maxy = getBoundsMaxY( tdc );
		float miny = getBoundsMinY( tdc );
		return tdc.PositionY + maxy - (maxy - miny)/2;
	}
	public float getFrameWidth( TransformController tdc ) {
		// The width is max minus min. The swap for negative scale keeps it non-negative, so the
		// example above gives 8.
		return getBoundsMaxX( tdc ) - getBoundsMinX( tdc ); 
	}

	public float getFrameHeight( TransformController tdc ) {
		return getBoundsMaxY( tdc ) - getBoundsMinY( tdc ); 
	}
    /// <summary>
    /// For each up part, a ticker job moves it to gridZPosition - 79 on z while keeping its x and
    /// y.
    /// </summary>
    public void updateUpPartsPosition( float gridZPosition ) {
        if( myUpParts != null ) {
            for( int i = 0; i < myUpParts.Count; i ++ ) {
				MeshAnimator upPart = myUpParts[ i ].mySequencePart;
				// upPart is declared inside the loop, so each job's closure moves its own part
				// rather than the last one.
				Globals.PrimaryTicker.CreateJob( 0, new VoidAction( ()=> {
							Vector3 pos = upPart.transform.position;
                        upPart.transform.position = new Vector3( pos.x, pos.y, gridZPosition - 79.0f );
                    } ), "up correction "+i, false,0
                );
            }
        }

    }
}
}
