/*
 * Base MonoBehaviour for game entities in a Unity scene. `createObject` adds it to a new
 * GameObject and then runs `constructBaseObject`, which creates a paired ECS entity and a one-shot
 * teardown hook that every destroy path goes through. `addChild` and `removeChild` keep a logical
 * child tree in step with Unity transform parenting. Each `_update` polls the mouse and turns
 * edges in raycast, hover, button and movement state into `WindowEvent`s; their callbacks run on
 * this object and on an optional handler object. The rest serializes the tree to JSON, converts
 * between centre-based local positions and top-left window coordinates, and computes auto-resize
 * sizes from the children's alignment calc vars.
 */
using System;
using System.Collections.Generic;

using ni.ui;
using ni.events;
using ni.serialization;
using ni.game.based.text;

using UnityEngine;
using ni.utils.str;
using Object = UnityEngine.Object;
using ni.ui.alignment;
using ni.utils.debug;
using ni.utils.calc;

using App.Collections;
using App.Caching;
using App.Math;
using App.Data;
using Events;
using AnimationEditor;
using AppGlobals;

/**
 * @class	BaseObject
 *
 * @brief	Главный класс, отвечающий за игровые сущности. Является основой для всех игровых сущностей (как 2D так и 3D).
 *
 * @sa		DisplayObject
 */
namespace ni.game.based
{
	/// <summary>
	/// Instances must come from `createObject` (or `unSerializeChildren`, which calls it) so that
	/// `constructBaseObject` runs; most members use `myEntity`, `myDestroyer` or
	/// `myUpdaterComponent`, which stay null until then.
	/// </summary>
	public class BaseObject
		: MonoBehaviour,
		  ISerializable,
		  IDestroyable,
		  IWindowControl
	{
		/// <summary>
		/// Shared by all instances, so at most one object is in a drag at a time. It is set on drag
		/// start only while null and cleared when the dragging object's button is released.
		/// </summary>
		private static BaseObject myDraggedObject = null;

		public BaseObjectApplier APPLIER;

		#region private
		private bool myStopAnimationOnLoad;

		/// <summary>
		/// Holds the teardown lambda from `constructBaseObject` plus any handlers added through
		/// `addDestroyHandler`; its `isAlive` is this object's liveness.
		/// </summary>
		private HookSubscriber myDestroyer;
		/// <summary>
		/// Multicast delegate; `setActiveChangedListener` only adds to it and nothing here removes
		/// entries.
		/// </summary>
		private VoidCallback myActiveChangedListener;

		private VoidCallback myOnHoverEnterDelegate;
		private VoidCallback myOnHoverLeaveDelegate;

		private VoidCallback myOnRaycastEnterDelegate;
		private VoidCallback myOnRaycastLeaveDelegate;

		private VoidCallback myOnUpdateDelegate;
		private FloatChangedCallback myOnMouseWheelDelegate;

		#region GARBAGE COLLECTOR
		/// <summary>
		/// Holders returned by `listenEvents`, kept so `unlistenAllEvents` can unsubscribe them;
		/// created lazily by `getEventCallbacks`.
		/// </summary>
		private List<IListenerHolder> myEventCallbacks;

		/// <summary>
		/// True from the frame this object takes the hover until `_mouseLeave`; `isMouseHovered`
		/// reports it directly.
		/// </summary>
		private bool myMouseEntered = false;

		/// <summary>
		/// Global button state seen on the previous `processMouseInput` call, compared with the
		/// current state to detect press and release edges.
		/// </summary>
		private bool myLBMousePressed = false;
		private bool myRBMousePressed = false;
		/// <summary>
		/// Set only when a press edge happens while this object is hovered, and cleared on that
		/// button's release; while either flag is set, `_update` tracks movement for dragging.
		/// </summary>
		private bool myLBObjectPressed = false;
		private bool myRBObjectPressed = false;

		/// <summary>
		/// The collider that drives hover, press and wheel handling; while it is null, `_update`
		/// skips all mouse processing except the raycast edge check.
		/// </summary>
		private Collider myHoverCollider = null;
		private bool myUseAlphaWithCollider = false;

		/// <summary>
		/// Mouse point from the previous frame of a press on this object; the difference to the
		/// current point is the drag delta.
		/// </summary>
		private Vector3 myDragMousesPosition;
		private bool myDragProcess = false;

		/// <summary>
		/// Target passed to every fired `WindowEvent`. It defaults to this object; when it is
		/// another object, that object's virtual callbacks and delegates also run.
		/// </summary>
		private BaseObject myWindowEventsHandler;

		private Events.Entity myEntity;
		private ObjectReference myUpdaterComponent;
		private TransformController myTransformDataComponent;

		/// <summary>
		/// Logical parent and children; `addChild` and `removeChild` keep them consistent with
		/// Unity transform parenting, but `Parent` and `_sys_setParent` change only one side.
		/// </summary>
		private BaseObject myParent;
		private LinkedList<BaseObject> myChildren;

		/**
		 * Мышь наведена на центральный объект
		 */
		private static BaseObject MOUSE_ENTERED_OBJECT = null;
		/// <summary>
		/// Set true inside the MOUSE_ENTER dispatcher and false inside the MOUSE_LEAVE dispatcher,
		/// and passed as an extra argument when MOUSE_LEAVE is fired.
		/// </summary>
		private bool wasMouseEnteredEvent;

		/// <summary>
		/// Raycast result from the previous `_update`, so RAYCAST_ENTER and RAYCAST_LEAVE fire only
		/// when the result changes.
		/// </summary>
		private bool myWasRaycastCollision = false;

		/// <summary>
		/// When true, a parent's `layout`, `widthDelegate` and `heightDelegate` skip this child.
		/// </summary>
		private bool myIgnoredChildForResize;

		private WindowsLayer myWindowsLayer;
		/// <summary>
		/// Extra objects that `dispatchEventInChildren` offers events to after the real children;
		/// created lazily.
		/// </summary>
		private List<BaseObject> myObjectsForDispatchPump;

		private AlignmentHolder myAlignmentHolder;
		private Vector3[] points;

		/// <summary>
		/// -1 means the window size is unset: the getters report 0, serialization omits the value,
		/// and `setWindowWidth`/`setWindowHeight` only store the first value without moving
		/// anything.
		/// </summary>
		private float myWindowWidth = -1;
		private float myWindowHeight = -1;

		private bool myAutoResize = false;
		/// <summary>
		/// Created the first time `AutoResize` is switched on; their sources are the children's
		/// size and absolute-position calc vars.
		/// </summary>
		private CalcRule myWidthRule;
		private CalcRule myHeightRule;

		/// <summary>
		/// Content box relative to this object's absolute position. `min` is added to the transform
		/// position in the absolute X/Y getters, and the width/height listeners and delegates
		/// rewrite it.
		/// </summary>
		protected Bounds myAABB = new Bounds();

		/**
		 * isActive
		 * Активно ли в данный момент или нет...
		 */
		private bool myIsActive = true;
		private bool myEnableAtRuntime = true;
		/// <summary>
		/// Run by `layout` after its first `repack`; the tail list runs after the second `repack`.
		/// </summary>
		private List<VoidCallback> myLayoutDelegates;
		private List<VoidCallback> myTailLayoutDelegates;

		private Color gColor = Color.white;
		#endregion
		#endregion
		/// <summary>
		/// Protected so instances come only from Unity `AddComponent` inside `createObject`, which
		/// then calls `constructBaseObject`.
		/// </summary>
		protected BaseObject () { }
		/// <summary>
		/// Builds the ECS side and must run exactly once before the object is used. The
		/// `TransformController` starts disabled, and the `ObjectReference` points back here; its
		/// `IsActive` flag is what `registerForUpdates` toggles.
		/// </summary>
		private void constructBaseObject() {
			myWindowEventsHandler = this;
			myEntity = (Events.Entity)Globals.Text.CreateEntity();
			myEntity.AddComponent(Globals.Text.CreateComponent<RendererReference>());
			myEntity.AddComponent(Globals.Text.CreateComponent<TweenManager>());
			myEntity.AddComponent(Globals.Text.CreateComponent<ParticleRegistry>());
			myTransformDataComponent = myEntity.AddAndGetComponent<TransformController>(Globals.Text.CreateComponent<TransformController>());
			myTransformDataComponent.BaseObject = this;
			myTransformDataComponent.Enabled = false;
			myUpdaterComponent = myEntity.AddAndGetComponent<ObjectReference>(Globals.Text.CreateComponent<ObjectReference>());
			myUpdaterComponent.Target = this;
			Globals.Text.AddEntity(myEntity);
			// Teardown runs once through the hook. It first detaches from the logical parent, so
			// an auto-resizing parent drops this child's calc vars. It then removes alignment
			// rules and, while the entity is alive, unbinds the feature registry, applies the
			// conditional modifier and resets every component. Last, it destroys the entity and
			// calls `onDestroyEvent`.
			myDestroyer = new HookSubscriber(new HookHandler(() => {
				if(myParent != null) {
					myParent.removeChild(this);
				}
				if(myAlignmentHolder != null) {
					myAlignmentHolder.removeAlignmentRules();
				}
				if (myEntity.isAlive()) {
					FeatureCallbackRegistry callbackRegistry = myEntity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
					if (callbackRegistry != null) {
						callbackRegistry.descriptor.unbind(myEntity);
					}
					ConditionalModifier modifier = myEntity.GetComponentById<ConditionalModifier>(ConditionalModifier.TypeId);
					if(modifier != null) {
						modifier.apply(myEntity);
					}
					IIndexedCollection<Component2> comps = myEntity.GetComponentList();
					for(int i = 0; i < comps.Count(); ++i) {
						Component2 comp = comps.Get(i);
						comp.Reset();
					}
				}
				Globals.Text.DestroyEntity(myEntity);
				onDestroyEvent();
			}));
		}

		#region Hierarchy
		/// <summary>
		/// Lazily creates the list, so callers never see null.
		/// </summary>
		public LinkedList<BaseObject> getChildren() {
			if(myChildren == null) {
				myChildren = new LinkedList<BaseObject>();
			}
			return myChildren;
		}
		/// <summary>
		/// Pre-order walk that calls the functor only on children whose runtime type is `T`,
		/// passing the child uncast. With `deep`, it recurses into every child, even those that are
		/// not `T`. The first false from the functor stops the whole walk and returns false.
		/// Example: children A (T) and B (not T) with A's functor call returning false returns
		/// false before B is seen.
		/// </summary>
		public bool forEachChildren<T>(BaseObjectPredicate functor, bool deep = false)
		where T : BaseObject
		{
			Guard.NullArgument(functor, "functor");
			LinkedList<BaseObject> children = getChildren();
			foreach (BaseObject child in children) {
				T dispCasted = child as T;
				if(dispCasted != null && !functor.Invoke(child)) {
					return false;
				}
				if(deep && !child.forEachChildren<T>(functor, deep)) {
					return false;
				}
			}
			return true;
		}
		#endregion
		#region LISTENERS ROOM
		/**
		 * Безопасно возвращает список указателей на события - делегаты
		 * 
		 * @return	Указатели на делегаты для событий
		 */
		private List<IListenerHolder> getEventCallbacks() {
			if (myEventCallbacks == null) {
				myEventCallbacks = new List<IListenerHolder>();
			}
			return myEventCallbacks;
		}
		#endregion
		#region delegations to Components
		public TransformController TransformDataComponent {
			get { return myTransformDataComponent; }
		}
		#endregion
		#region warning removal
		/// <summary>
		/// Hides the inherited members but returns the same Unity objects; the `_sys_` variants
		/// expose them publicly, while `gameObject` is made private.
		/// </summary>
		public new Transform transform {
			get { return base.transform; }
		}
		public Transform _sys_transform {
			get { return base.transform; }
		}
		private new GameObject gameObject {
			get { return base.gameObject; }
		}
		public GameObject _sys_gameObject {
			get { return base.gameObject; }
		}
		#endregion
		#region reimplementation
		/// <summary>
		/// Forwards to the underlying GameObject, so components land on the same GameObject as this
		/// one.
		/// </summary>
		public new T AddComponent<T> () where T : Component {
			return base.gameObject.AddComponent<T> ();
		}
		public Component AddComponent (Type componentType) {
			return base.gameObject.AddComponent(componentType);
		}
		#endregion
		#region DECSPR AREA
		public Events.Entity getEntity() {
			return myEntity;
		} 
		/// <summary>
		/// Вызывается при изменении статуса активности (см. setActive).
		/// </summary>
		/// <param name="handler">Обработчик</param>
		public void setActiveChangedListener(VoidCallback handler) {
			myActiveChangedListener += handler;
		}
		public void setWindowEventsHandler(BaseObject windowEventsHandler) {
			myWindowEventsHandler = windowEventsHandler;
		}
		/// <summary>
		/// Регистрация объекта управляемого мышью.
		/// </summary>
		/// <param name="collider">Коллайдер отвечающий за взаимодействие объекта с мышью.</param>
		/// <param name="listener">Если не указать, то события мыши будут обрабатываться на этом же объекте.</param>
		public void registerHoverCollider(Collider collider, BaseObject listener = null) {
			// Only one hover collider is registered at a time: the previous one is unregistered
			// first, and passing null just clears it. Without a listener, this object receives the
			// collider's events.
			clearHoverCollider();
			myHoverCollider = collider;
			if (myHoverCollider != null) {
				if (listener == null) {
					listener = this;
				}
				Globals.Windows.registerCollider(myHoverCollider, listener);
			}
		}
		public Collider getHoverCollider() {
			return myHoverCollider;
		}
		public void clearHoverCollider() {
			if (myHoverCollider != null) {
				Globals.Windows.unRegisterCollider(myHoverCollider);
				myHoverCollider = null;
			}
		}

		public bool useAlphaWithCollider {
			get { return myUseAlphaWithCollider; }
			set { myUseAlphaWithCollider = value; }
		}
		public bool enableAtRuntime {
			get { return myEnableAtRuntime; }
			set { myEnableAtRuntime = value; }
		}
		public bool stopAnimation {
			get { return myStopAnimationOnLoad; }
			set { myStopAnimationOnLoad = value; }
		}

		/// <summary>
		/// Возвращает значение алгоритма проверки на жизнестойкость.
		/// </summary>
		/// <returns>Если объект жив то 'true', если объект был уничтожен то 'false'.</returns>
		public bool isAlive() {
			// Reports the teardown hook's state, so it turns false as soon as `destroy`,
			// `_callDestroyer` or Unity's `OnDestroy` has run the teardown.
			return myDestroyer.isAlive();
		}

		/// <summary>
		/// Убирает все установленные события со всех объектов ВНУТРИ DispayObject'а.
		/// </summary>
		public void unlistenAllEvents() {
			// Unsubscribes every holder but leaves them in the list.
			List<IListenerHolder> cb = getEventCallbacks();
			for (int i = 0; i < cb.Count; ++i) {
				cb[i].unlisten();
			}
		}
		/// <summary>
		/// Вызывается перед уничтожением объекта.
		/// Убирает все установленные события с данного объекта.
		/// Делает объект "мертвым".
		/// </summary>
		protected virtual void onDestroyEvent() {
			// Runs at the end of teardown. If this object holds the global hover, `_mouseLeave`
			// fires first so the static pointer does not keep a destroyed object. Then it stops
			// updates, event listeners, hover registration and window-layer membership; overrides
			// should call the base version.
			if(MOUSE_ENTERED_OBJECT == this) {
				_mouseLeave();
			}
			unRegisterForUpdates();
			unlistenAllEvents();
			clearHoverCollider();
			if(myWindowsLayer != null) {
				myWindowsLayer.removeWindow(this);
			}
		}
		/// <summary>
		/// This method allows to reset state of object to default.
		/// Also it is may be used, when window was opened. 
		/// </summary>
		public virtual void reset() {
			onResetEvent();
		}
		public virtual void onWindowOnTopEvent() {

		}
		protected virtual void onResetEvent() {

		}
		protected virtual void onUpdateEvent() {

		}
		/// <summary>
		/// The liveness check makes teardown idempotent, so the explicit `destroy()` followed by
		/// Unity's later `OnDestroy` runs the hook only once.
		/// </summary>
		private void _callDestroyer() {
			if (myDestroyer.isAlive()) {
				myDestroyer.destroy();
			}
		}
		/// <summary>
		/// Unity message sent when the GameObject is destroyed by any path, including one that
		/// bypasses `destroy()`.
		/// </summary>
		private void OnDestroy() {
			_callDestroyer();
		}
		/// <summary>
		/// Регистрация для обновлений. Объект будет использовать методы onUpdateEvent и Update.
		/// </summary>
		public void registerForUpdates() {
			// Updates are switched on and off through the entity's `ObjectReference` component
			// rather than through Unity's Update.
			myUpdaterComponent.IsActive = true;
		}
		/// <summary>
		/// Устранение регистрации для обновлений.
		/// </summary>
		public void unRegisterForUpdates() {
			myUpdaterComponent.IsActive = false;
		}
		protected virtual void onSetActive(bool isActive) {
		}
		/// <summary>
		/// Переключение активности объекта.
		/// </summary>
		/// <param name="isActive">Если 'true' то внутри метода мы вызываем функцию SetActive(true) у объекта со слоем. Если 'false' - то SetActive(false).</param>
		public void setActive (bool isActive) {
			// Always forwards to `GameObject.SetActive`, but `onSetActive` and the listener fire
			// only on a real change. Example: calling `setActive(false)` twice fires the callbacks
			// once.
			bool wasActive = myIsActive;
			myIsActive = isActive;
			gameObject.SetActive (myIsActive);
			if (wasActive != myIsActive) {
				onSetActive (myIsActive);
				if (myActiveChangedListener != null) {
					myActiveChangedListener.Invoke();
				}
			}
		}
		/// <summary>
		/// The add/remove pairs combine multicast delegates; the `set...Delegate` methods below
		/// replace the single delegate instead.
		/// </summary>
		public void removeOnRaycastEnterDelegate(VoidCallback onRaycastEnterDelegate) {
			myOnRaycastEnterDelegate -= onRaycastEnterDelegate;
		}
		public void addOnRaycastEnterDelegate(VoidCallback onRaycastEnterDelegate) {
			myOnRaycastEnterDelegate += onRaycastEnterDelegate;
		}
		public void removeOnRaycastLeaveDelegate(VoidCallback onRaycastLeaveDelegate) {
			myOnRaycastLeaveDelegate -= onRaycastLeaveDelegate;
		}
		public void addOnRaycastLeaveDelegate(VoidCallback onRaycastLeaveDelegate) {
			myOnRaycastLeaveDelegate += onRaycastLeaveDelegate;
		}
		public void addOnHoverEnterDelegate(VoidCallback onHoverEnterDelegate) {
			myOnHoverEnterDelegate += onHoverEnterDelegate;
		}
		public void removeOnHoverEnterDelegate(VoidCallback onHoverEnterDelegate) {
			myOnHoverEnterDelegate -= onHoverEnterDelegate;
		}
		public void clearOnHoverEnterDelegate() {
			myOnHoverEnterDelegate = null;
		}
		public void addOnHoverLeaveDelegate(VoidCallback onHoverLeaveDelegate) {
			myOnHoverLeaveDelegate += onHoverLeaveDelegate;
		}
		public void removeOnHoverLeaveDelegate(VoidCallback onHoverLeaveDelegate) {
			myOnHoverLeaveDelegate -= onHoverLeaveDelegate;
		}
		public void clearOnHoverLeaveDelegate() {
			myOnHoverLeaveDelegate = null;
		}
		public void setOnUpdateDelegate(VoidCallback onUpdateDelegate) {
			myOnUpdateDelegate = onUpdateDelegate;
		}
		public void setOnMouseWheelDelegate (FloatChangedCallback onMouseWheelDelegate) {
			myOnMouseWheelDelegate = onMouseWheelDelegate;
		}
		/// <summary>
		/// Вызывается, когда луч от указателя мыши начинает пересекать коллайдер объекта.
		/// </summary>
		protected virtual void onRaycastEnter() {
		}
		/// <summary>
		/// Вызывается, когда луч от указателя мыши перестает пересекать коллайдер объекта.
		/// </summary>
		protected virtual void onRaycastLeave() {
		}

		/// <summary>
		/// Вызывается при отпускании курсора на объекте.
		/// </summary>
		/// <param name="isRButton">Правая кнопка или левая?</param>
		protected virtual void onMouseUp(bool isRButton = false) {

		}
		/// <summary>
		/// Вызывается при нажатии курсора на объекте.
		/// </summary>
		/// <param name="isRButton">Правая кнопка или левая?</param>
		protected virtual void onMouseDown(bool isRButton = false) {

		}
		/// <summary>
		/// Вызывается при скроллинге мыши над объектом.
		/// </summary>
		/// <param name="wheel">Значение скроллинга.</param>
		protected virtual void onMouseWheel (float wheel) {
		}
		/// <summary>
		/// Вызывается, когда указатель мыши попадает в коллайдер объекта.
		/// </summary>
		protected virtual void onHoverEnter() {

		}
		/// <summary>
		/// Вызывается, когда указатель мыши выходит за рамки коллайдера объекта.
		/// </summary>
		protected virtual void onHoverLeave() {

		}
		/// <summary>
		/// Вызывается в случае перетаскивания объекта.
		/// </summary>
		/// <param name="delta">Смещение (дельта) курсора с последнего кадра.</param>
		/// <param name="mouse">Значение позиции курсора с последнего кадра.</param>
		protected virtual void onDrag(Vector3 delta, Vector3 mouse) {

		}
		/// <summary>
		/// Вызывается в начале перетаскивания объекта.
		/// </summary>
		protected virtual void onStartDrag() {

		}
		/// <summary>
		/// Вызывается в конце перетаскивания объекта.
		/// </summary>
		protected virtual void onStopDrag() {

		}

		/// <summary>
		/// Проверяет, наведен ли курсор мыши на объект или на один из его детей.
		/// </summary>
		/// <returns>'true' если да и 'false' если нет.</returns>
		public bool isMouseHoveredDeeply() {
			// Checks its own flag first, then walks all descendants and stops at the first hovered
			// one by returning false from the functor.
			if (myMouseEntered) {
				return true;
			}
			bool bResult = false;
			forEachChildren<BaseObject>(
				(child) => {
					if(child.isMouseHovered()) {
						bResult = true;
						return false;
					}
					return true;
				}, 
				true
			);
			return bResult;
		}
		/// <summary>
		/// Проверяет, наведен ли курсор мыши на объект.
		/// </summary>
		/// <returns>'true', если указатель мыши в пределах коллайдера и 'false' если указатель за границами коллайдера.</returns>
		public bool isMouseHovered () {
			return myMouseEntered;
		}
		/// <summary>
		/// Semi-Private method
		/// </summary>
		private void _mouseLeave() {
			// Clears the global hover pointer and `myMouseEntered` immediately, while the leave
			// callbacks run through the fired event. The callback order is: own `onHoverLeave`,
			// then the handler's virtual and delegate if the handler is another object, then own
			// delegate.
			MOUSE_ENTERED_OBJECT = null;
			WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.MOUSE_LEAVE, new WindowEvent.Dispatcher(() => {
				wasMouseEnteredEvent = false;
				onHoverLeave();
				if(myWindowEventsHandler != this) {
					myWindowEventsHandler.onHoverLeave();
					if(myWindowEventsHandler.myOnHoverLeaveDelegate != null) {
						myWindowEventsHandler.myOnHoverLeaveDelegate.Invoke();
					}
				}
				if (myOnHoverLeaveDelegate != null) {
					myOnHoverLeaveDelegate.Invoke();
				}
			}), wasMouseEnteredEvent);
			myMouseEntered = false;
		}
		/// <summary>
		/// Semi-Private method
		/// </summary>
		public void _update() {
			// Per-frame driver. The raycast edge check runs before the liveness and active checks,
			// so RAYCAST_ENTER and RAYCAST_LEAVE can fire even for an inactive or destroyed
			// object.
			RaycastHit hitInfo;
			bool raycastHasCollision = Globals.Windows.hasCollision(myHoverCollider, out hitInfo);
			if (myWasRaycastCollision != raycastHasCollision) {
				myWasRaycastCollision = raycastHasCollision;
				if (raycastHasCollision) {
					WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.RAYCAST_ENTER, new WindowEvent.Dispatcher(() => { 
						onRaycastEnter();
						if(myWindowEventsHandler != this) {
							myWindowEventsHandler.onRaycastEnter();
							if(myWindowEventsHandler.myOnRaycastEnterDelegate != null) {
								myWindowEventsHandler.myOnRaycastEnterDelegate.Invoke();
							}
						}
						if(myOnRaycastEnterDelegate != null) {
							myOnRaycastEnterDelegate.Invoke();
						}
					}));
				} else {
					WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.RAYCAST_LEAVE, new WindowEvent.Dispatcher(() => { 
						onRaycastLeave();
						if(myWindowEventsHandler != this) {
							myWindowEventsHandler.onRaycastLeave();
							if(myWindowEventsHandler.myOnRaycastLeaveDelegate != null) {
								myWindowEventsHandler.myOnRaycastLeaveDelegate.Invoke();
							}
						}
						if(myOnRaycastLeaveDelegate != null) {
							myOnRaycastLeaveDelegate.Invoke();
						}
					}));
				}
			}
			// After teardown, nothing past the raycast edge runs.
			if (!myDestroyer.isAlive()) {
				return;
			}
			// While flagged inactive, input is ignored. If Unity reports the GameObject active in
			// the hierarchy, `setActive(true)` resyncs the flag and fires the change callbacks.
			if (!myIsActive) {
				if(isActiveDeeply()) {
					setActive(true);
				}
				return;
			}
			// ONLY FOR MYHOVERCOLLIDER
			if (myHoverCollider != null) {
				// Hover is exclusive across all objects. A hit here only takes the hover if the
				// current holder is no longer hit, is inactive in the hierarchy, or was hit at a
				// larger z. Example: this hit at z 1 and the holder at z 5 moves the hover here.
				if (raycastHasCollision) {
					if (!myMouseEntered) {
						if (MOUSE_ENTERED_OBJECT != null) {
							RaycastHit hitInfoMouseEntered;
							bool isMouseEnteredOwnerTouched = Globals.Windows.hasCollision(MOUSE_ENTERED_OBJECT.myHoverCollider, out hitInfoMouseEntered);
							if(isMouseEnteredOwnerTouched) {
								// The smaller z counts as closer, so the current holder loses the
								// comparison.
								if(hitInfo.point.z < hitInfoMouseEntered.point.z) {
									isMouseEnteredOwnerTouched = false;
								}
							}
							if(!isMouseEnteredOwnerTouched || !MOUSE_ENTERED_OBJECT.isActiveDeeply()) {
								MOUSE_ENTERED_OBJECT._mouseLeave();
							} else {
								onUpdateEvent();
								if (myOnUpdateDelegate != null) {
									myOnUpdateDelegate.Invoke();
								}
								// This object keeps losing to the holder, so only the update
								// callbacks run; button and drag handling are skipped this frame.
								return;
							}
						}
						MOUSE_ENTERED_OBJECT = this;
						// `myMouseEntered` is set right after firing, while `wasMouseEnteredEvent`
						// is only set if the dispatcher actually runs.
						WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.MOUSE_ENTER, new WindowEvent.Dispatcher(() => {
							wasMouseEnteredEvent = true;
							onHoverEnter();
							if (myWindowEventsHandler != this) {
								myWindowEventsHandler.onHoverEnter();
								if (myWindowEventsHandler.myOnHoverEnterDelegate != null) {
									myWindowEventsHandler.myOnHoverEnterDelegate.Invoke();
								}
							}
							if (myOnHoverEnterDelegate != null) {
								myOnHoverEnterDelegate.Invoke();
							}
						}));
						myMouseEntered = true;
					} else {
						// Fired every frame while hovered; the callbacks run only if the wheel
						// reading is nonzero.
						WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.MOUSE_WHEEL, new WindowEvent.Dispatcher(() => {
							float scrollWheelInput = Globals.Windows.getScrollWheelInput();
							if (scrollWheelInput != 0) {
								onMouseWheel(scrollWheelInput);
								if (myWindowEventsHandler != this) {
									myWindowEventsHandler.onMouseWheel(scrollWheelInput);
									if(myWindowEventsHandler.myOnMouseWheelDelegate != null) {
										myWindowEventsHandler.myOnMouseWheelDelegate.Invoke (scrollWheelInput);
									}
								}
								if (myOnMouseWheelDelegate != null) {
									myOnMouseWheelDelegate.Invoke (scrollWheelInput);
								}
							}
						}));
					}
				} else {
					if (myMouseEntered) {
						_mouseLeave();
					}
				}
				// Left button first, then right, each with its own edge state.
				processMouseInput(false);
				processMouseInput(true);
			}
			onUpdateEvent();
			if (myOnUpdateDelegate != null) {
				myOnUpdateDelegate.Invoke();
			}
			// Drag tracking while a press that began on this object is held. The first nonzero
			// movement starts the drag if no other object is dragging; later movements fire DRAG
			// with the delta. Example: pressed at (10,10), the next frame at (13,10) fires only
			// DRAG_START, and a move to (15,12) fires DRAG with delta (2,2).
			if (myLBObjectPressed || myRBObjectPressed) {
				Vector3 mouse = Globals.Windows.getMousePoint ();
				Vector3 diff = mouse - myDragMousesPosition;
				// Updated every frame, so each delta is measured from the previous frame, not from
				// the press point.
				myDragMousesPosition = mouse;
				if (diff.sqrMagnitude != 0) {
					if (myDragProcess) {
						WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.DRAG, new WindowEvent.Dispatcher(() => {
							onDrag(diff, mouse);
							if(myWindowEventsHandler != this) {
								myWindowEventsHandler.onDrag (diff, mouse);
							}
						}));
					} else if(myDraggedObject == null) {
						myDragProcess = true;
						myDraggedObject = this;
						WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.DRAG_START, new WindowEvent.Dispatcher(() => { 
							onStartDrag();
							if(myWindowEventsHandler != this) {
								myWindowEventsHandler.onStartDrag();
							}
						}));
					}
				}
			}
		}
		/// <summary>
		/// This method processes mouse-active objects and do events according to mouse states.
		/// </summary>
		/// <param name="isRB">Is right-mouse button</param>
		private void processMouseInput (bool isRB = false)
		{
			// While the UI holds the mouse, the stored button state is not updated, so edges after
			// the lock are measured against the state from before it.
			if(Globals.Windows.isMouseLockedByUI()) {
				return;
			}
			bool isMousePressed = isRB ? Globals.Windows.isRBPressed() : Globals.Windows.isLBPressed();
			bool wasMousePressed = isRB ? myRBMousePressed : myLBMousePressed;
			bool pressedOnObject = isRB ? myRBObjectPressed : myLBObjectPressed;
			// Release edge. MOUSE_UP needs the hover and a press that began on this object, but
			// the pressed flag is cleared either way. A release of either button ends a drag in
			// progress and frees the shared drag slot.
			if (wasMousePressed && !isMousePressed) {
				// MouseUp
				if(myMouseEntered && pressedOnObject) {
					WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.MOUSE_UP, new WindowEvent.Dispatcher(() => { 
						onMouseUp(isRB);
						if(myWindowEventsHandler != this) {
							myWindowEventsHandler.onMouseUp(isRB);
						}
					}));
				}
				// Drag
				if (isRB) {
					myRBObjectPressed = false;
					if (myDragProcess) {
						myDragProcess = false;
						myDraggedObject = null;
						WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.DRAG_STOP, new WindowEvent.Dispatcher(() => { 
							onStopDrag();
							if(myWindowEventsHandler != this) {
								myWindowEventsHandler.onStopDrag();
							}
						}));
					}
				} else {
					myLBObjectPressed = false;
					if (myDragProcess) {
						myDragProcess = false;
						myDraggedObject = null;
						WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.DRAG_STOP, new WindowEvent.Dispatcher(() => { 
							onStopDrag();
							if(myWindowEventsHandler != this) {
								myWindowEventsHandler.onStopDrag();
							}
						}));
					}
				}
			} else if (!wasMousePressed && isMousePressed) {
				// Press edge. It is only taken while hovered, and it records the start point for
				// drag deltas.
				if(myMouseEntered && !pressedOnObject) {
					WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.MOUSE_DOWN, new WindowEvent.Dispatcher(() => { 
						onMouseDown(isRB);
						if(myWindowEventsHandler != this) {
							myWindowEventsHandler.onMouseDown(isRB);
						}
					}));
					if(isRB) {
						myRBObjectPressed = true;
					} else {
						myLBObjectPressed = true;
					}
					myDragMousesPosition = Globals.Windows.getMousePoint();
				}
			}
			// Stored last, so the next call compares against this frame.
			if(isRB) {
				myRBMousePressed = isMousePressed;
			} else {
				myLBMousePressed = isMousePressed;
			}
		}
		#endregion

		/// <summary>
		/// Проверяет активно ли в данный момент (см. setActive).
		/// </summary>
		/// <returns>'true' - если за активность объекта отвечает слой. 'false' - если за неактивность объекта отвечает слой.</returns>
		public bool isActive () {
			return myIsActive;
		}
		/// <summary>
		/// Uses Unity's `activeInHierarchy`, which is false when any ancestor is inactive even if
		/// this object's own flag is true.
		/// </summary>
		public bool isActiveDeeply () {
			return gameObject != null && gameObject.activeInHierarchy;
		}

		/// <summary>
		/// Listen specified event.
		/// </summary>
		public IListenerHolder listenEvents<TEvent>(EventCallback<TEvent> evt, bool weak = false)
		where TEvent : AbstractEvent
		{
			// Returns null without registering when there is no global router. Otherwise the
			// holder is tracked so teardown can unsubscribe it.
			EventRouter eventRouter = Globals.Events;
			if (eventRouter != null) {
				IListenerHolder listenerHolder = eventRouter.registerListener (evt, weak);
				getEventCallbacks ().Add (listenerHolder);
				return listenerHolder;
			}
			return null;
		}
		/// <summary>
		/// Создает игровой объект с компонентом указанного типа и конструирует его.
		/// Если callOnCreate равен 'true', вызывается onCreated.
		/// </summary>
		public static TBaseObject createObject<TBaseObject> (Type type = null, bool callOnCreate = true)
		where TBaseObject : BaseObject {
			// `type` lets a subclass be created while the result is typed as `TBaseObject`; the
			// cast throws if `type` does not derive from it. The GameObject is named after the
			// type. Passing `callOnCreate` false defers `onCreated`, as `unSerializeChildren` does
			// until the data is loaded.
			GameObject gameObject = new GameObject("BaseObject");
			if (type == null) {
				type = typeof(TBaseObject);
			}
			gameObject.name = type.Name;
			TBaseObject mainObject = (TBaseObject)gameObject.AddComponent(type);
			mainObject.constructBaseObject();
			if(callOnCreate) {
				mainObject.onCreated();
			}
			return mainObject;
		}

		public TUnityComponent addComponent<TUnityComponent>() where TUnityComponent : Component {
			return gameObject.AddComponent<TUnityComponent>();
		}

		/// <summary>
		/// For callers that created with `callOnCreate` false and want `onCreated` to run later.
		/// </summary>
		public void explicitOnCreated() {
			onCreated();
		}
		protected virtual void onCreated() {
		}
		/// <summary>
		/// System version of setParent, DON`T USE THIS
		/// </summary>
		public void _sys_setParent(Transform aTransform) {
			// Changes only Unity parenting; `myParent` and the children lists are untouched.
			this.gameObject.transform.SetParent(aTransform);
		}
		public void _sys_setParent(GameObject aGameObject) {
			_sys_setParent(aGameObject.transform);
		}
		public void _sys_setParent(BaseObject baseObject) {
			_sys_setParent(baseObject.gameObject);
		}

		public bool IgnoredChildForResize {
			get { return myIgnoredChildForResize; }
			set { myIgnoredChildForResize = value; }
		}
		/// <summary>
		/// `ignoreResize` is stored even when the object is already a child. A new child is first
		/// removed from its old logical parent, so that parent's auto-resize sources are updated.
		/// With `AutoResize` on, `position` is ignored: the child's width and absolute X become
		/// width-rule sources, its height and absolute Y become height-rule sources, and both rules
		/// recalculate.
		/// </summary>
		public void addChild(BaseObject baseObject, Vector3 position = new Vector3(), bool ignoreResize = false) {
			baseObject.myIgnoredChildForResize = ignoreResize;
			LinkedList<BaseObject> children = getChildren();
			if (!children.Contains(baseObject)) {
				if (baseObject.myParent != null) {
					baseObject.myParent.removeChild(baseObject);
				}
				baseObject._sys_setParent(this);
				children.AddLast(baseObject);
				baseObject.myParent = this;
			}
			// Autoresize
			if(AutoResize) {
				if(!ignoreResize) {
					AlignmentHolder childHolder = baseObject.getAlignmentHolder();
					myWidthRule.addSourceValue(childHolder.getWidthCalcVar());
					myWidthRule.addSourceValue(childHolder.getAbsoluteX());
					myHeightRule.addSourceValue(childHolder.getHeightCalcVar());
					myHeightRule.addSourceValue(childHolder.getAbsoluteY());
					myWidthRule.calculate();
					myHeightRule.calculate();
				}
			} else {
				// Without auto-resize, the Unity transform and the `TransformController` are both
				// set so they agree.
				baseObject.transform.localPosition = position;
				baseObject.myTransformDataComponent.SetPosition(position);
			}
		}
		/// <summary>
		/// Unparents to the scene root and drops the logical link. With `AutoResize`, the child's
		/// calc vars are removed from both rules and sizes are recalculated, even when the object
		/// was not a child.
		/// </summary>
		public void removeChild(BaseObject baseObject) {
			LinkedList<BaseObject> children = getChildren();
			if (children.Contains(baseObject)) {
				baseObject.gameObject.transform.SetParent(null);
				children.Remove(baseObject);
				baseObject.myParent = null;
			}
			// Autoresize
			if(AutoResize) {
				AlignmentHolder childHolder = baseObject.getAlignmentHolder();
				List<CalcVarBase> sourceValues = myWidthRule.getSourceValues();
				// Iterates backwards so that `RemoveAt` does not shift entries still to be
				// checked.
				for(int i = sourceValues.Count - 1; i >= 0; --i) {
					CalcVarBase calcVar = sourceValues[i];
					if(calcVar == childHolder.getWidthCalcVar() || calcVar == childHolder.getAbsoluteX()) {
						sourceValues.RemoveAt(i);
					}
				}
				List<CalcVarBase> heightSourceValues = myHeightRule.getSourceValues();
				for(int i = heightSourceValues.Count - 1; i >= 0; --i) {
					CalcVarBase calcVar = heightSourceValues[i];
					if(calcVar == childHolder.getHeightCalcVar() || calcVar == childHolder.getAbsoluteY()) {
						heightSourceValues.RemoveAt(i);
					}
				}
				myWidthRule.calculate();
				myHeightRule.calculate();
			}
		}
		/// <summary>
		/// Общая сериализация объекта.
		/// </summary>
		/// <param name="serializer">Объект-сериализатор.</param>
		public virtual void serialize (JsonSerializer serializer) {
			// `isActive` is written only when false and `layer` only when nonzero, matching the
			// defaults that `_unSerializeImpl` reads. `class` holds the full type name that
			// `unSerializeChildren` passes to `Type.GetType`.
			serializer.add("name", this.name);
			serializer.add("tag", this.tag);
			if (!myIsActive) {
				serializer.add("isActive", myIsActive);
			}
			if(gameObject.layer != 0) {
				serializer.add("layer", gameObject.layer);
			}
			serializer.add("class", this.GetType().ToString());
			serializeChildren(serializer);
		}
		/// <summary>
		/// Общая инициализация объекта.
		/// </summary>
		/// <param name="serializer">Объект-сериализатор.</param>
		protected virtual void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
			// The order matters: the tag is applied only when non-empty, layer and active state
			// fall back to 0 and true, children are rebuilt, and then `onCreated` runs, so it sees
			// the loaded children.
			name = serializer.getString("name", string.Empty);
			string tag = serializer.getString("tag", string.Empty);
			if (!string.IsNullOrEmpty(tag)) {
				base.tag = tag;
			}
			gameObject.layer = serializer.getInt("layer", 0);
			setActive(serializer.getBool("isActive", true));
			unSerializeChildren(serializer);
			if(callOnCreate) {
				onCreated();
			}
		}
		public virtual void unSerialize(JsonSerializer serializer) {
			_unSerializeImpl(serializer, true);
		}
		/// <summary>
		/// Сериализация трансформации обхекта.
		/// </summary>
		/// <param name="serializer">Объект-сериализатор.</param>
		/// <seealso cref="unSerializeTransformData"/>
		protected void serializeTransformData (JsonSerializer serializer) {
			// Writes position, Y and Z rotation and X and Y scale from the `TransformController`;
			// the window size is added only when set.
			Vector3 lPos = myTransformDataComponent.GetPosition();
			serializer.add("transform.position.x", lPos.x);
			serializer.add("transform.position.y", lPos.y);
			serializer.add("transform.position.z", lPos.z);
			serializer.add("transform.localRotation.y", myTransformDataComponent.GetYRotation());
			serializer.add("transform.localRotation.z", myTransformDataComponent.GetZRotation());
			serializer.add("transform.localScale.x", myTransformDataComponent.GetScaleX());
			serializer.add("transform.localScale.y", myTransformDataComponent.GetScaleY());
			if (myWindowWidth != -1) {
				serializer.add("myWindowWidth", myWindowWidth);
			}
			if (myWindowHeight != -1) {
				serializer.add("myWindowHeight", myWindowHeight);
			}

		}
		/// <summary>
		/// Инициализация трансформации объекта.
		/// </summary>
		/// <param name="serializer">Объект-сериализатор.</param>
		/// <seealso cref="serializeTransformData"/>
		protected void unSerializeTransformData (JsonSerializer serializer) {
			// Keys that are absent fall back to defaults: 1 for scale, 0 for rotation and -1 for
			// window size. The values go to the Unity transform first and are then copied into the
			// `TransformController`, so both hold the same position, scale and rotation.
			transform.localPosition = new Vector3(
				serializer.getFloatRounded2("transform.position.x")
				, serializer.getFloatRounded2("transform.position.y")
				, serializer.getFloat("transform.position.z")
			);
			transform.localScale = new Vector3 (
				serializer.getFloat ("transform.localScale.x", 1)
				, serializer.getFloat ("transform.localScale.y", 1)
				, serializer.getFloat ("transform.localScale.z", 1)
			);
			// `eulerAngles` is world-space rotation, and `SetYRotation`/`SetZRotation` below read
			// the angles back from it.
			transform.eulerAngles = new Vector3 (
				serializer.getFloat ("transform.localRotation.x", 0)
				, serializer.getFloat ("transform.localRotation.y", 0)
				, serializer.getFloat ("transform.localRotation.z", 0)
			);
			myTransformDataComponent.SetPosition(transform.localPosition);
			myTransformDataComponent.SetScale(
				transform.localScale.x,
				transform.localScale.y
			);
			myTransformDataComponent.SetYRotation(transform.eulerAngles.y);
			myTransformDataComponent.SetZRotation(transform.eulerAngles.z);
			myWindowWidth = serializer.getFloat("myWindowWidth", -1);
			myWindowHeight = serializer.getFloat("myWindowHeight", -1);
		}
		/// <summary>
		/// Only `DisplayObject` children are written, and the `children` array appears only when
		/// there is at least one child.
		/// </summary>
		private void serializeChildren(JsonSerializer serializer) {
			serializer.add("name", this.name);
			serializer.add("tag", this.tag);
			LinkedList<BaseObject> children = getChildren();
			if (children.First != null) {
				JsonSerializer.Array childSerializer = serializer.addArray("children");
				foreach (BaseObject child in getChildren()) {
					if (child is DisplayObject) {
						child.serialize(childSerializer.addItem());
					}
				}
			}
		}
		/// <summary>
		/// Each child is created from its `class` name without `onCreated` and attached before it
		/// is unserialized, so its own `onCreated` runs with its parent set. A type name that
		/// `Type.GetType` cannot resolve gives null, and `createObject` then falls back to
		/// `BaseObject`.
		/// </summary>
		private void unSerializeChildren(JsonSerializer serializer) {
			JsonSerializer.Array childrenSerializer = serializer.getArray("children");
			if (childrenSerializer != null) {
				for (int i = 0; i < childrenSerializer.size(); ++i) {
					JsonSerializer childSerializer = childrenSerializer.getItem(i);
					String klass = childSerializer.getString("class", string.Empty);
					BaseObject node = createObject<BaseObject>(Type.GetType(klass), false);
					addChild(node);
					node.unSerialize(childSerializer);
				}
			}
		}

		/// <summary>
		/// Добавляет обработчик, вызываемый при уничтожении объекта.
		/// 
		/// Поддерживает строковые ключи.
		/// </summary>
		public void addDestroyHandler(HookHandler destroyHandler, Str key = null) {
			// The key is optional; keyed handlers can later be taken back with
			// `getHandlerAndRemove`.
			myDestroyer.addHandler(destroyHandler, key);
		}
		/// <summary>
		/// Удаляет указанный обработчик уничтожения.
		/// </summary>
		/// <param name="destroyHandler">Меторд указывающий на делегат.</param>
		public void removeDestroyHandler(HookHandler destroyHandler) {
			myDestroyer.removeHandler(destroyHandler);
		}
		/// <summary>
		/// Извлекает обработчик уничтожения по ключу и удаляет его.
		/// </summary>
		/// <param name="key">Ключ, по которому указан делегат.</param>
		/// <returns>Если ключ не верен, то 'null', если всё хорошо - то делегат.</returns>
		public HookHandler getHandlerAndRemove(Str key) {
			return myDestroyer.getHandlerAndRemove(key);
		}
		/// <summary>
		/// Уничтожение объекта из иерархии Игрового экземпляра.
		/// </summary>
		public void destroy() {
			// An exception in teardown is logged rather than thrown, so the Unity `Destroy` below
			// still runs. Unity's later `OnDestroy` then finds the hook already used.
			try {
				_callDestroyer();
			} catch(System.Exception e) {
				Globals.Errors.registerException(e, string.Empty);
			}
			destroy (gameObject);
		}
		/// <summary>
		/// Уничтожение указанного объекта из иерархии по умолчанию.
		/// </summary>
		/// <param name="obj">Объект, который необходимо удалить из иерархии.</param>
		public static void destroy (Object obj, float timeDelayInSeconds = 0) {
			// Unity `Destroy` takes effect after the current frame's update loop, or after the
			// given delay.
			Destroy (obj, timeDelayInSeconds);
		}
		/// <summary>
		/// Walks Unity transforms upward to the nearest ancestor that carries a `BaseObject`,
		/// independently of `myParent`.
		/// </summary>
		public BaseObject getParent() {
			BaseObject result = null;
			Transform _transform = transform.parent;
			while(_transform != null) {
				BaseObject owner = _transform.GetComponent<BaseObject>();
				if(owner != null) {
					result = owner;
					break;
				}
				_transform = _transform.parent;
			}
			return result;
		}
		/**
		 * Выдает окно, которому принадлежит этот объект
		 * 
		 * @return	The parent window.
		 */
		public ni.ui.UIWindowBaseObject getParentWindow()
		{
			// The loop does not stop at the first match, so the outermost window ancestor wins.
			// Example: window A containing window B containing this object returns A.
			UIWindowBaseObject result = null;
			Transform _transform = transform.parent;
			while(_transform != null) {
				UIWindowBaseObject owner = _transform.GetComponent<UIWindowBaseObject>();
				if(owner != null) {
					result = owner;
				}
				_transform = _transform.parent;
			}
			return result;
		}
		#region IWindowControl IMPL
		/// <summary>
		/// Example: a control named "Ok" inside a window named "Dialog" gives "Dialog/Ok"; without
		/// a window it gives just "Ok".
		/// </summary>
		public string getFullnameAsWindowControl () {
			UIWindowBaseObject parent = getParentWindow();
			if (parent == null) {
				return gameObject.name;
			}
			return parent.gameObject.name + "/" + gameObject.name;
		}
		#endregion
		/// <summary>
		/// Ищет среди детей (и внуков и так далее) объект с указанным именем.
		/// </summary>
		/// <param name="childName">Имя объекта, который необходимо найти.</param>
		/// <returns>Возвращает ссылку на объект, имя которого передано в качестве аргумента.</returns>
		public BaseObject findChildByNameDeep (String childName) {
			// Depth-first pre-order over the logical tree: each child is compared before its
			// descendants, so the first match in that order is returned.
			LinkedList<BaseObject> children = getChildren();
			foreach (BaseObject child in children) {
				if (child.name == childName) {
					return child;
				}
				BaseObject childChildObject = child.findChildByNameDeep(childName);
				if (childChildObject != null) {
					return childChildObject;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Ищет в иерархии объект по пути из имен, разделенных слэшами:
		/// первое имя ищется по всей сцене, остальные - среди детей предыдущего.
		/// </summary>
		/// <param name="childName">Название объекта, разделенное (или нет) слэшами.</param>
		/// <returns>Нужный объект, или пустая ссылка в противном случае</returns>
		public static Transform _findChildByNameDeep ( String childName ) {
			// The first segment is found with `GameObject.Find`, and each later segment is looked
			// up under the previous result, stopping once a lookup gives null. Example:
			// "Root/Panel/Button" finds Root, then Panel under it, then Button.
			String[] names = childName.Split ('/');
			GameObject go = GameObject.Find(names[0]);
			if (go == null) {
				return null;
			}
			Transform resultTransform = go.transform;
			for (int i = 1; i < names.Length && resultTransform != null; ++i) {
				String name = names [i];
				resultTransform = TransformUtils.GetChildByName(resultTransform, name);
			}
			return resultTransform;
		}

		/**
			 * Выдает ребенка с данным именем
			 * 
			 * @param	childName	Имя ребенка
			 * 
			 * @return	null if it fails, else the child by name.
			 */
		public BaseObject getChildByName(String childName) {
			return findChildByNameDeep(childName);
		}

		/// <summary>
		/// Выдает потомка требуемого типа по имени.
		/// </summary>
		/// <typeparam name="TControl">Требуемый тип потомка.</typeparam>
		/// <param name="childName">Имя сущности, который необходимо получить.</param>
		/// <returns>'null'-ссылка если невозможно найти переданное имя. Иначе указатель на сущность.</returns>
		public TControl getChildByName<TControl>(String childName)
			where TControl : BaseObject
		{
			return findChildByNameDeep (childName) as TControl;
		}
		/// <summary>
		/// Does nothing when the named descendant is missing or is not a `TextObjectTMP`.
		/// </summary>
		public void setText (string childName, string text, string value = "") {
			TextObjectTMP to = findChildByNameDeep (childName) as TextObjectTMP;
			if (to != null) {
				to.setText(text, value);
			}
		}
		public void setTextAsIs (string childName, string text) {
			TextObjectTMP to = findChildByNameDeep (childName) as TextObjectTMP;
			if (to != null) {
				to.setTextAsIs(text);
			}
		}
		public void _setWindowLayer(WindowsLayer windowsLayer) {
			myWindowsLayer = windowsLayer;
		}
		public void addToDispatcherPump(BaseObject baseObject) {
			if(myObjectsForDispatchPump == null) {
				myObjectsForDispatchPump = new List<BaseObject>();
			}
			myObjectsForDispatchPump.Add(baseObject);
		}
		public void removeFromDispatcherPump(BaseObject baseObject) {
			if(myObjectsForDispatchPump == null) {
				return;
			}
			myObjectsForDispatchPump.Remove(baseObject);
		}
		/// <summary>
		/// Offers the event depth-first to children, then to pump objects and their subtrees, and
		/// stops at the first object whose `dispatchEvent` accepts it.
		/// </summary>
		public virtual bool dispatchEventInChildren(WindowEvent _event) {
			foreach(BaseObject child in getChildren()) {
				if(child.dispatchEvent(_event)) {
					return true;
				}
				if(child.dispatchEventInChildren(_event)) {
					return true;
				}
			}
			if(myObjectsForDispatchPump != null) {
				for(int i = 0; i < myObjectsForDispatchPump.Count; ++i) {
					BaseObject child = myObjectsForDispatchPump[i];
					if(child.dispatchEvent(_event)) {
						return true;
					}
					if(child.dispatchEventInChildren(_event)) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Accepts only events whose target is this object or its handler, and runs the event's
		/// dispatcher immediately.
		/// </summary>
		public virtual bool dispatchEvent(WindowEvent _event) {
			BaseObject target = _event.Target as BaseObject;
			if (target == myWindowEventsHandler || target == this) {
				_event.dispatch();
				return true;
			} else {
				return false;
			}
		}
		protected virtual void onApplyModifications() {

		}
		public void applyModifications() {
			onApplyModifications();
		}
		/// <summary>
		/// Window coordinates put the origin at the parent's top-left with y pointing down, while
		/// local positions are centre-based. Example: parent width 200, local x 0 and own width 50
		/// give 100 + (0 - 25) = 75. Without an `IWindowControl` parent, the half-size term is 0.
		/// </summary>
		public virtual float getWindowX() {
			float pWidth = 0;
			if(transform.parent != null) {
				IWindowControl wc = transform.parent.GetComponent<IWindowControl>();
				if(wc != null) {
					pWidth = wc.getWindowWidth() / 2;
				}
			}
			return pWidth + (transform.localPosition.x - getWindowWidth() / 2);
		}
		/// <summary>
		/// Example: parent height 100, local y 0 and own height 20 give 50 - (0 + 10) = 40.
		/// </summary>
		public virtual float getWindowY() {
			float pHeight = 0;
			if(transform.parent != null) {
				IWindowControl wc = transform.parent.GetComponent<IWindowControl>();
				if(wc != null) {
					pHeight = wc.getWindowHeight() / 2;
				}
			}
			return pHeight - (transform.localPosition.y + getWindowHeight() / 2);
		}
		/// <summary>
		/// Inverse of `getWindowX`, applied to both the transform and the `TransformController`.
		/// Example: x 75, width 50 and parent width 200 give local x 75 + 25 - 100 = 0.
		/// </summary>
		public virtual void setWindowX(float x) {
			float pWidth = 0;
			if(transform.parent != null) {
				IWindowControl wc = transform.parent.gameObject.GetComponent<IWindowControl>();
				if(wc != null) {
					pWidth = wc.getWindowWidth() / 2;
				}
			}
			transform.localPosition = new Vector3(x + getWindowWidth() / 2 - pWidth, transform.localPosition.y, transform.localPosition.z);
			TransformDataComponent.PositionX = x + getWindowWidth() / 2 - pWidth;
		}
		public virtual void setWindowY(float y) {
			float pHeight = 0;
			if(transform.parent != null) {
				IWindowControl wc = transform.parent.gameObject.GetComponent<IWindowControl>();
				if(wc != null) {
					pHeight = wc.getWindowHeight() / 2;
				}
			}
			transform.localPosition = new Vector3(transform.localPosition.x, -y - getWindowHeight() / 2 + pHeight, transform.localPosition.z);
			TransformDataComponent.PositionY = -y - getWindowHeight() / 2 + pHeight;
		}
		/// <summary>
		/// Once a width is set, resizing keeps the left edge fixed: this object moves by half the
		/// change and its children move the opposite way. Example: 100 to 140 gives delta -20, so
		/// this object shifts +20 and each child -20. Every child transform must carry a
		/// `BaseObject`.
		/// </summary>
		public virtual void setWindowWidth(float width) {
			if(myWindowWidth != -1) {
				float widthDelta = (myWindowWidth - width) / 2;
				transform.localPosition = new Vector3(transform.localPosition.x - widthDelta, transform.localPosition.y, transform.localPosition.z);
				for(int i = transform.childCount - 1; i >= 0; --i) {
					Transform child = transform.GetChild(i);
					child.localPosition = new Vector3(child.localPosition.x + widthDelta, child.localPosition.y, child.localPosition.z);
					child.GetComponent<BaseObject>().TransformDataComponent.PositionX += widthDelta;
				}
			}
			myWindowWidth = width;
		}
		/// <summary>
		/// Keeps the top edge fixed because local y points up. Example: 100 to 60 gives delta 20,
		/// so the centre rises 20 and the top stays at y + 50 while children shift down 20.
		/// </summary>
		public virtual void setWindowHeight(float height) {
			if(myWindowHeight != -1) {
				float heightDelta = (myWindowHeight - height) / 2;
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + heightDelta, transform.localPosition.z);
				for(int i = transform.childCount - 1; i >= 0; --i) {
					Transform child = transform.GetChild(i);
					child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y - heightDelta, child.localPosition.z);
					child.GetComponent<BaseObject>().TransformDataComponent.PositionY -= heightDelta;
				}
			}
			myWindowHeight = height;
		}
		//-------------------------
		public virtual bool canBeSetOnLayer(int layer) {
			return true;
		}
		public virtual bool childCanBeSetOnLayer(GameObject child, int layer) {
			return true;
		}
		public virtual bool canBeSetOnLayerForChildren(int layer) {
			return true;
		}
		//--------------------------
		protected void _forceSetWindowWidth(float width) {
			myWindowWidth = width;
		}
		protected void _forceSetWindowHeight(float height) {
			myWindowHeight = height;
		}
		public virtual float getWindowWidth() {
			return myWindowWidth == -1 ? 0 : myWindowWidth;
		}
		public virtual float getWindowHeight() {
			return myWindowHeight == -1 ? 0 : myWindowHeight;
		}
		/// <summary>
		/// Reads the pixel at the hit's texture UV and treats fully transparent pixels as misses.
		/// Example: UV (0.5, 0.25) on a 256x128 texture samples pixel (128, 32). With no renderer,
		/// no `Texture2D`, or a `UnityException` from `GetPixel`, the hit counts.
		/// </summary>
		public virtual bool testAlphaForHit(RaycastHit hit) {
			return testAlphaForHit(hit, hit.transform.GetComponent<Renderer>());
		}
		public static bool testAlphaForHit(
			RaycastHit hit
			, Renderer rend
		  ) {
			if(rend != null) {
				Texture2D tex = rend.material.mainTexture as Texture2D;
				if(tex != null) {
					Vector2 pixelUV = hit.textureCoord;
					pixelUV.x *= tex.width;
					pixelUV.y *= tex.height;
					try {
						if(tex.GetPixel((int)pixelUV.x, (int)pixelUV.y).a == 0) {
							return false;
						}
					} catch(UnityException) {
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Keeps `min.x` and sets `max.x` to `min.x` plus the new width. Example: `min.x` -10 and
		/// width 50 give `max.x` 40.
		/// </summary>
		protected virtual void absoluteWListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue) {
			Vector3 min = myAABB.min;
			Vector3 max = myAABB.max;
			float beg = min.x;
			float end = beg + (float)newValue;
			myAABB.min = new Vector3(beg, min.y, min.z);
			myAABB.max = new Vector3(end, max.y, max.z);
		}
		protected virtual void absoluteHListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue) {
			Vector3 min = myAABB.min;
			Vector3 max = myAABB.max;
			float beg = min.y;
			float end = beg + (float)newValue;
			myAABB.min = new Vector3(min.x, beg, min.z);
			myAABB.max = new Vector3(max.x, end, max.z);
		}
		public virtual Bounds getAABB() {
			return myAABB;
		}
		/// <summary>
		/// Created on first use. Absolute X/Y are bound to the transform through the AABB offset,
		/// and width/height changes resize the AABB through the listeners.
		/// </summary>
		public AlignmentHolder getAlignmentHolder() {
			if(myAlignmentHolder == null) {
				myAlignmentHolder = new AlignmentHolder();
				myAlignmentHolder.getAbsoluteX().RealValueGetter = absoluteXGetter;
				myAlignmentHolder.getAbsoluteX().RealValueSetter = absoluteXSetter;
				myAlignmentHolder.getAbsoluteY().RealValueGetter = absoluteYGetter;
				myAlignmentHolder.getAbsoluteY().RealValueSetter = absoluteYSetter;
				myAlignmentHolder.getWidthCalcVar().addValueListener(absoluteWListener);
				myAlignmentHolder.getHeightCalcVar().addValueListener(absoluteHListener);
			}
			return myAlignmentHolder;
		}
		/// <summary>
		/// Absolute X is world x plus `min.x`, and the setter inverts it.
		/// </summary>
		private void absoluteXSetter(IComparable value) {
			transform.position = TransformUtils.WithX(transform.position, (float)value - getAABB().min.x);
		}
		private IComparable absoluteXGetter() {
			return transform.position.x + getAABB().min.x;
		}
		/// <summary>
		/// Absolute Y grows downward, so world y is negated. Example: world y 30 and `min.y` 5 give
		/// -35, and setting -35 puts world y back at 30.
		/// </summary>
		private void absoluteYSetter(IComparable value) {
			transform.position = TransformUtils.WithY(transform.position, -(float)value - getAABB().min.y);
		}
		private IComparable absoluteYGetter() {
			return -transform.position.y - getAABB().min.y;
		}
		public void addAlignmentRule(BaseObject linkedObject, CalcRule rule) {
			getAlignmentHolder().addAlignmentRule (linkedObject.getAlignmentHolder(), rule);
		}
		public void removeAlignmentRules(BaseObject linkedObject) {
			getAlignmentHolder().removeAlignmentRules(linkedObject.getAlignmentHolder());
		}
		public bool hasAlignmentRule(BaseObject linkedObject) {
			return getAlignmentHolder().hasAlignmentRule(linkedObject.getAlignmentHolder());
		}

		protected CalcVarFloat getWidthCalcVar() {
			return getAlignmentHolder().getWidthCalcVar();
		}
		protected CalcVarFloat getHeightCalcVar() {
			return getAlignmentHolder().getHeightCalcVar();
		} 
		public float getControlWidth() {
			return getAlignmentHolder().getWidthCalcVar().asFloat();
		}
		public float getControlHeight() {
			return getAlignmentHolder().getHeightCalcVar().asFloat();
		}
		public void setControlWidth(float width) {
			getAlignmentHolder().getWidthCalcVar().setValue(width);
		}
		public void setControlHeight(float height) {
			getAlignmentHolder().getHeightCalcVar().setValue(height);
		}
		/// <summary>
		/// Copies the AABB size into the width and height vars. With a parent, it also moves to the
		/// parent's world position and takes its absolute X/Y.
		/// </summary>
		public void setCalcVars(BaseObject futureParent = null) {
			Bounds b = getAABB();
			getAlignmentHolder().getWidthCalcVar().setValue(b.max.x - b.min.x);
			getAlignmentHolder().getHeightCalcVar().setValue(b.max.y - b.min.y);
			if(futureParent != null) {
				transform.position = futureParent.transform.position;
				getAlignmentHolder().getAbsoluteX().setValue(futureParent.getAlignmentHolder().getAbsoluteX().asFloat());
				getAlignmentHolder().getAbsoluteY().setValue(futureParent.getAlignmentHolder().getAbsoluteY().asFloat());
			}
		}
		public virtual void drawGizmos(Color color) {
			gColor = color;
			if(points == null) {
				points = new Vector3[4];
			}
		}
		/// <summary>
		/// The rules are built only on the first enable and kept when disabled. Enable this before
		/// `addChild`, since only children added while it is on become rule sources.
		/// </summary>
		public bool AutoResize {
			set {
				if(value && !myAutoResize) {
					myWidthRule = new CalcRule(Str.Empty, getWidthCalcVar());
					myWidthRule.delegateCalcFunction = () => {
						return widthDelegate();
					}; 
					myHeightRule = new CalcRule(Str.Empty, getHeightCalcVar());
					myHeightRule.delegateCalcFunction = () => {
						return heightDelegate();
					}; 
				}
				myAutoResize = value;
			} get {
				return myAutoResize;
			}
		}
		/// <summary>
		/// Sets only the logical link; the Unity transform is not reparented.
		/// </summary>
		public BaseObject Parent {
			set { myParent = value; } get { return myParent; }
		}
		private List<VoidCallback> getLayoutDelegates() {
			if(myLayoutDelegates == null) {
				myLayoutDelegates = new List<VoidCallback>();
			}
			return myLayoutDelegates;
		}
		public void addLayoutDelegate(VoidCallback layoutDelegate) {
			getLayoutDelegates().Add(layoutDelegate);
		}
		private List<VoidCallback> getTailLayoutDelegates() {
			if(myTailLayoutDelegates == null) {
				myTailLayoutDelegates = new List<VoidCallback>();
			}
			return myTailLayoutDelegates;
		}
		public void addTailLayoutDelegate(VoidCallback layoutDelegate) {
			getTailLayoutDelegates().Add(layoutDelegate);
		}
		/// <summary>
		/// Does nothing without children. It lays out each non-ignored child recursively and pins
		/// it to this object's top-left, then repacks. Layout delegates then run, followed by a
		/// second repack, and tail delegates run last, with no repack after them.
		/// </summary>
		public virtual void layout() {
			LinkedList<BaseObject> children = getChildren();
			if(children.Count == 0) {
				return;
			}
			setCalcVars(myParent);
			foreach(BaseObject child in children) {
				if(child.IgnoredChildForResize) {
					continue;
				}
				child.layout();
				AlignmentHolder childHolder = child.getAlignmentHolder();
				Anchor.AlignTopLeft(childHolder, getAlignmentHolder(), false, 0, 0, Anchor.TOP_LEFT);
			}
			repack();
			List<VoidCallback> layoutDelegates = getLayoutDelegates();
			for(int i = 0; i < layoutDelegates.Count; ++i) {
				layoutDelegates[i].Invoke();
			}
			repack();
			List<VoidCallback> tailLayoutDelegates = getTailLayoutDelegates();
			for(int i = 0; i < tailLayoutDelegates.Count; ++i) {
				tailLayoutDelegates[i].Invoke();
			}
		}
		/// <summary>
		/// Recomputes both sizes from the children; the delegates also rewrite `myAABB` as they go.
		/// </summary>
		public void repack() {
			getWidthCalcVar().setValue(widthDelegate());
			getHeightCalcVar().setValue(heightDelegate());
		}
		/// <summary>
		/// The span starts at the smaller of this object's absolute X and the children's X values
		/// and ends at the largest child right edge. Example: own X 100, with children at 110
		/// (width 30) and 90 (width 20), gives begin 90, end 140 and width 50; `min.x` becomes -10
		/// and `max.x` becomes 60. If every child is ignored, the AABB resets to empty.
		/// </summary>
		private float widthDelegate() {
			LinkedList<BaseObject> children = getChildren();
			if(children.Count == 0) {
				return 0f;
			}
			int _childrenCount = 0;
			float _myAbsoluteX = getAlignmentHolder().getAbsoluteX().asFloat();
			float begin = _myAbsoluteX;
			float end = float.MinValue;
			foreach(BaseObject child in children) {
				if(child.IgnoredChildForResize) {
					continue;
				}
				++_childrenCount;
				AlignmentHolder childHolder = child.getAlignmentHolder();
				float childX = childHolder.getAbsoluteX().asFloat();
				if(begin > childX) {
					begin = childX;
				}
				float childEnd = childX + childHolder.getWidthCalcVar().asFloat();
				if(end < childEnd) {
					end = childEnd;
				}
			}
			if(_childrenCount == 0) {
				myAABB = new Bounds();
				return 0f;
			}
			float width = end - begin;
			float _myAbsoluteY = myAABB.min.y;
			float _myAABBYMAX = myAABB.max.y;
			float _myAbsoluteXDiff = begin - _myAbsoluteX;
			myAABB.min = new Vector3(_myAbsoluteXDiff, _myAbsoluteY, 0);
			myAABB.max = new Vector3(width - _myAbsoluteXDiff, _myAABBYMAX, 0);
			return width;
		}
		/// <summary>
		/// Same measurement along the downward Y axis: it runs from the smaller of own and child
		/// absolute Y to the largest child Y plus height, and it keeps the AABB's x extent.
		/// </summary>
		private float heightDelegate() {
			LinkedList<BaseObject> children = getChildren();
			if(children.Count == 0) {
				return 0f;
			}
			int _childrenCount = 0;
			float _myAbsoluteY = getAlignmentHolder().getAbsoluteY().asFloat();
			float begin = _myAbsoluteY;
			float end = float.MinValue;
			foreach(BaseObject child in children) {
				if(child.IgnoredChildForResize) {
					continue;
				}
				++_childrenCount;
				AlignmentHolder childHolder = child.getAlignmentHolder();
				float childY = childHolder.getAbsoluteY().asFloat();
				if(begin > childY) {
					begin = childY;
				}
				float childEnd = childY + childHolder.getHeightCalcVar().asFloat();
				if(end < childEnd) {
					end = childEnd;
				}
			}
			if(_childrenCount == 0) {
				myAABB = new Bounds();
				return 0f;
			}
			float height = end - begin;
			float _myAABBXMIN = myAABB.min.x;
			float _myAABBXMAX = myAABB.max.x;
			float _myAbsoluteXDiff = begin - _myAbsoluteY;
			myAABB.min = new Vector3(_myAABBXMIN, _myAbsoluteXDiff, 0);
			myAABB.max = new Vector3(_myAABBXMAX, height - _myAbsoluteXDiff, 0);
			return height;
		}
		public virtual void report() {
			
		}
	}
}
