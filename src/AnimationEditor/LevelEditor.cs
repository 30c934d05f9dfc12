/*
 * Runs an in-game level editor that selects, moves, clones, copies, re-layers and deletes level
 * entities. It also edits the dots on an entity through draggable Spot markers and keeps an
 * undo/redo history of JSON snapshots on disk. Keys arrive through registered shortcuts and
 * HandleShortcutKey, which passes on to HandleEditKey. Mouse input comes through event listeners
 * and per-entity DragHandlers. Selection lives in selectedEntities, and
 * RefreshAfterSelect/RefreshAfterDeselect show or hide the side panel. Undo, redo, replay and temp
 * reloads load a level asynchronously, and a one-shot LevelLoadedEvent handler then calls
 * ToggleEditor to rebuild the editor.
 */
using App.Collections;
using App.Data;
using App.Math;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using Events;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.spots;
using ni.manuscript;
using ni.serialization;
using ni.ui;
using ni.ui.dragdrop;
using ni.ui.shortcuts;
using ni.utils.str;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Entity = Events.Entity;
using BaseEntity = App.Caching.Entity;

namespace AnimationEditor
{
	/// <summary>
	/// Implements ISpotLocator so a dragged dot spot can call HighlightNearestSpot on this editor.
	/// The static fields (clipboard, zoom, snapshot lists, suspended) belong to the type, so they
	/// outlive any single instance that ToggleEditor destroys.
	/// </summary>
	public class LevelEditor : HookSubscriber, ISpotLocator
	{
		/// <summary>
		/// Registers shortcuts and event listeners, all bound to one ShortcutHandlers object that
		/// points back at this editor. Shortcuts gated by canEdit need exactly one entity reported
		/// selected by CheatController, while the two layer-swap actions pass no condition. The
		/// click, rubber-band and dot listeners each get a HookHandler that unlistens them. The
		/// level-load listener removes itself on its first event.
		/// </summary>
		public LevelEditor() : base(null)
		{
			ShortcutHandlers handlers = new ShortcutHandlers();
			spots = new UnorderedList<Spot>(8);
			visibleLayers = new UnorderedList<bool>(8);
			frozenLayers = new UnorderedList<bool>(8);
			selectedEntities = new List<Entity>();
			canSave = true;
			lastDragMovement = Vector3.zero;
			handlers.owner = this;
			BoolCallback canEdit = new BoolCallback(LevelEditor.CanEditSelection);
			// The editor.clone.* arrow bindings clone the selection 0.1 units in the arrow's
			// direction instead of moving it.
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.LeftArrow, Str.create("editor.clone.left"), false, true, false, new VoidCallback(handlers.NudgeLeft), canEdit, false, null));
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.RightArrow, Str.create("editor.clone.right"), false, true, false, new VoidCallback(handlers.NudgeRight), canEdit, false, null));
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.UpArrow, Str.create("editor.clone.up"), false, true, false, new VoidCallback(handlers.NudgeUp), canEdit, false, null));
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.DownArrow, Str.create("editor.clone.down"), false, true, false, new VoidCallback(handlers.NudgeDown), canEdit, false, null));
			// The editor.move.shift.* bindings call the Fine handlers, which pass shiftPressed
			// true, so one press moves 0.01 × 10 = 0.1 units. The extra callback saves the undo
			// snapshot.
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.LeftArrow, Str.create("editor.move.shift.left"), false, false, true, new VoidCallback(handlers.MoveLeftFine), canEdit, true, new VoidCallback(handlers.RefreshAfterMoveLeftFine)));
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.RightArrow, Str.create("editor.move.shift.right"), false, false, true, new VoidCallback(handlers.MoveRightFine), canEdit, true, new VoidCallback(handlers.RefreshAfterMoveRightFine)));
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.UpArrow, Str.create("editor.move.shift.up"), false, false, true, new VoidCallback(handlers.MoveUpFine), canEdit, true, new VoidCallback(handlers.RefreshAfterMoveUpFine)));
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.DownArrow, Str.create("editor.move.shift.down"), false, false, true, new VoidCallback(handlers.MoveDownFine), canEdit, true, new VoidCallback(handlers.RefreshAfterMoveDownFine)));
			// The plain editor.move.* bindings call the Coarse handlers, which pass shiftPressed
			// false, so one press moves 0.01 units.
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.LeftArrow, Str.create("editor.move.left"), false, false, false, new VoidCallback(handlers.MoveLeftCoarse), canEdit, true, new VoidCallback(handlers.RefreshAfterMoveLeftCoarse)));
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.RightArrow, Str.create("editor.move.right"), false, false, false, new VoidCallback(handlers.MoveRightCoarse), canEdit, true, new VoidCallback(handlers.RefreshAfterMoveRightCoarse)));
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.UpArrow, Str.create("editor.move.up"), false, false, false, new VoidCallback(handlers.MoveUpCoarse), canEdit, true, new VoidCallback(handlers.RefreshAfterMoveUpCoarse)));
			Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.DownArrow, Str.create("editor.move.down"), false, false, false, new VoidCallback(handlers.MoveDownCoarse), canEdit, true, new VoidCallback(handlers.RefreshAfterMoveDownCoarse)));
			Globals.Shortcuts.registerShortcutAction(Str.create("editor.move.layerdown"), new VoidCallback(handlers.MoveLayerDown), canEdit, false);
			Globals.Shortcuts.registerShortcutAction(Str.create("editor.move.layerup"), new VoidCallback(handlers.MoveLayerUp), canEdit, false);
			Globals.Shortcuts.registerShortcutAction(Str.create("editor.swaplayer.down"), new VoidCallback(handlers.SwapLayerDown), null, false);
			Globals.Shortcuts.registerShortcutAction(Str.create("editor.swaplayer.up"), new VoidCallback(handlers.SwapLayerUp), null, false);
			Globals.Shortcuts.registerShortcutAction(Str.create("editor.move.upinlayer"), new VoidCallback(handlers.MoveUpInLayer), canEdit, false);
			Globals.Shortcuts.registerShortcutAction(Str.create("editor.move.downinlayer"), new VoidCallback(handlers.MoveDownInLayer), canEdit, false);
			// The zoom and reset actions check only pause and suspended state, not the selection.
			Globals.Shortcuts.registerShortcutAction(LevelEditor.resetPositionShortcut, new VoidCallback(LevelEditor.ResetZoom), new BoolCallback(LevelEditor.CanResetZoom), true);
			Globals.Shortcuts.registerShortcutAction(LevelEditor.zoomOutShortcut, new VoidCallback(LevelEditor.ZoomOut), new BoolCallback(LevelEditor.CanZoomOut), true);
			Globals.Shortcuts.registerShortcutAction(LevelEditor.zoomInShortcut, new VoidCallback(LevelEditor.ZoomIn), new BoolCallback(LevelEditor.CanZoomIn), true);
			// Every layer starts visible and unfrozen; LoadHiddenLayers and LoadFrozenLayers can
			// overwrite this from EditorConfig.
			for (int i = 0; i < GameSettings.LayersNumber(); i++)
			{
				this.visibleLayers.SetItem(i, true);
				this.frozenLayers.SetItem(i, false);
			}
			// The listener handles are kept on the handlers object so the matching Unlisten
			// methods can remove them.
			handlers.mouseClickListener = Globals.Events.registerListener<MouseClickEvent>(new EventCallback<MouseClickEvent>(handlers.HandleMouseClick), false);
			handlers.levelLoadListener = Globals.Events.registerListener<LevelLoadedEvent>(new EventCallback<LevelLoadedEvent>(handlers.OnLevelLoadedCreateCursor), false);
			this.addHandler(new HookHandler(handlers.UnlistenMouseClick), null);
			handlers.rubberBandListener = Globals.Events.registerListener<RubberBandSelectionEvent>(new EventCallback<RubberBandSelectionEvent>(handlers.HandleRubberBandSelection), false);
			this.addHandler(new HookHandler(handlers.UnlistenRubberBand), null);
			handlers.dotSelectedListener = Globals.Events.registerListener<DotSelectedEvent>(new EventCallback<DotSelectedEvent>(handlers.HandleDotSelected), false);
			this.addHandler(new HookHandler(handlers.UnlistenDotSelected), null);
		}

		/// <summary>
		/// Reports the modified flag, which SaveTempLevelSnapshot sets to its updateHistory
		/// argument and SaveLevel clears.
		/// </summary>
		public bool IsEditorEnabled()
		{
			return this.modified;
		}

		/// <summary>
		/// Does nothing before OnLevelLoadedCreateCursor has made the cursor animator, or once that
		/// animator is no longer alive.
		/// </summary>
		public void SetCursorActive(bool value)
		{
			if (this.cursorAnimator != null && this.cursorAnimator.isAlive())
			{
				this.cursorAnimator.setActive(value);
			}
		}

		/// <summary>
		/// Moves each selected entity to newZLayer, then gives it that layer's frozen and hidden
		/// state so it behaves like the layer's other entities. Z order is recomputed after every
		/// entity.
		/// </summary>
		private void MoveSelectedToLayer(int newZLayer)
		{
			using (List<Entity>.Enumerator enumerator = this.selectedEntities.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BaseEntity entity = enumerator.Current;
					EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
					eelevelObject.changeEntityLayer(newZLayer, entity);
					this.SetEntityFrozen(entity, this.IsLayerFrozen(newZLayer));
					this.SetEntityHidden(entity, this.IsLayerHidden(newZLayer));
					eelevelObject.updateZOrder();
				}
			}
		}

		/// <summary>
		/// True means frozen: the layer's entities have no colliders and IsSelectable rejects them.
		/// </summary>
		public bool IsLayerFrozen(int num)
		{
			return this.frozenLayers.Get(num);
		}

		public bool IsCurrentLayerFrozen()
		{
			return this.IsLayerFrozen(this.currentLayer);
		}

		/// <summary>
		/// Reads per-level keys such as Level3_FreezeLayer2 for level 3, layer 2. A missing key
		/// counts as frozen because the default is true.
		/// </summary>
		public void LoadFrozenLayers()
		{
			int levelNum = LevelObject.getLevelObject().getLevelNum();
			for (int i = 0; i < GameSettings.LayersNumber(); i++)
			{
				bool value = EditorConfig.GetBool("Level" + levelNum + "_FreezeLayer" + i, true);
				this.SetLayerFrozen(i, value);
			}
		}

		/// <summary>
		/// A stored hide flag of true becomes visible false. A missing key reads as false, so the
		/// layer stays visible.
		/// </summary>
		public void LoadHiddenLayers()
		{
			int levelNum = LevelObject.getLevelObject().getLevelNum();
			for (int i = 0; i < GameSettings.LayersNumber(); i++)
			{
				bool flag = EditorConfig.GetBool("Level" + levelNum + "_HideLayer" + i, false);
				this.SetLayerHidden(i, !flag);
			}
		}

		/// <summary>
		/// A true value freezes the layer: it is stored in frozenLayers and SetEntityFrozen strips
		/// the colliders of every entity now on the layer. Returns without storing anything when
		/// the current level object is not an EELevelObject.
		/// </summary>
		public void SetLayerFrozen(int layer, bool collidersEnabled)
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject == null)
			{
				return;
			}
			this.frozenLayers.SetItem(layer, collidersEnabled);
			List<Entity> entities = eelevelObject.getEntities(layer);
			for (int i = 0; i < entities.Count; i++)
			{
				this.SetEntityFrozen(entities[i], collidersEnabled);
			}
		}

		/// <summary>
		/// True removes the collider from the entity's mesh animator and from its Spot, so clicks
		/// and drags no longer hit it; false adds them back. Components the entity lacks are
		/// skipped.
		/// </summary>
		public void SetEntityFrozen(BaseEntity entity, bool collidersEnabled)
		{
			MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			if (meshAnimation != null)
			{
				MeshAnimator animator = meshAnimation.Animator;
				if (collidersEnabled)
				{
					animator.removeCollider();
				}
				else
				{
					animator.addCollider(null);
				}
			}
			SpotReference spotReference = entity.GetComponentById<SpotReference>(SpotReference.TypeId);
			if (spotReference != null)
			{
				Spot spot = spotReference.Spot;
				if (collidersEnabled)
				{
					spot.removeCollider();
				}
				else
				{
					spot.addCollider();
				}
			}
		}

		/// <summary>
		/// Returns null both for an empty selection and for two or more selected entities.
		/// </summary>
		public Entity GetSingleSelected()
		{
			if (this.selectedEntities.Count == 1)
			{
				return this.selectedEntities[0];
			}
			return null;
		}

		/// <summary>
		/// Returns the field itself, so callers see later selection changes. Edits made through it
		/// skip the selector and hotzone updates done by Select and Deselect.
		/// </summary>
		public List<Entity> GetSelectedEntities()
		{
			return this.selectedEntities;
		}

		public int GetSelectedCount()
		{
			return this.selectedEntities.Count;
		}

		/// <summary>
		/// Returns the flag stored through SetLayerHidden's visible argument, so true means the
		/// layer is shown. IsSelectable and OnDragEnd depend on that meaning.
		/// </summary>
		public bool IsLayerHidden(int layer)
		{
			return this.visibleLayers.Get(layer);
		}

		public bool IsCurrentLayerHidden()
		{
			return this.IsLayerHidden(this.currentLayer);
		}

		/// <summary>
		/// Stores the visibility flag and applies it to every entity now on the layer. Returns
		/// first when the level object is not an EELevelObject.
		/// </summary>
		public void SetLayerHidden(int layer, bool visible)
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject == null)
			{
				return;
			}
			this.visibleLayers.SetItem(layer, visible);
			List<Entity> entities = eelevelObject.getEntities(layer);
			for (int i = 0; i < entities.Count; i++)
			{
				this.SetEntityHidden(entities[i], visible);
			}
		}

		/// <summary>
		/// Visible false deactivates the mesh animator. A spot is shown only when the entity is
		/// visible and the GlobalShowSpotsCheckbox setting (default true) is on.
		/// </summary>
		public void SetEntityHidden(BaseEntity entity, bool visible)
		{
			MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			if (meshAnimation != null)
			{
				MeshAnimator animator = meshAnimation.Animator;
				animator.setActive(visible);
			}
			SpotReference spotReference = entity.GetComponentById<SpotReference>(SpotReference.TypeId);
			if (spotReference != null)
			{
				Spot spot = spotReference.Spot;
				spot.setActive(visible && EditorConfig.GetBool("GlobalShowSpotsCheckbox", true));
			}
		}

		/// <summary>
		/// Lazily creates a single shared, globally registered object that parents clipboard
		/// entities while they are outside the level.
		/// </summary>
		private static BaseObject GetClipboardHolder()
		{
			if (LevelEditor.clipboardHolder == null)
			{
				LevelEditor.clipboardHolder = BaseObject.createObject<BaseObject>(null, true);
				LevelEditor.clipboardHolder.name = "LevelEditorClipboardHolder";
				Globals.RegisterObject(LevelEditor.clipboardHolder);
			}
			return LevelEditor.clipboardHolder;
		}

		/// <summary>
		/// Copies by cloning in place. CloneSelection replaces the selection with fresh clones, and
		/// those clones, not the originals, are taken out of the level, deactivated and parked
		/// under the clipboard holder. The originals stay where they were.
		/// </summary>
		private void CopySelectionToClipboard()
		{
			// Entities from the previous copy get their ConditionalModifier re-enabled and applied
			// once, then are destroyed, so the clipboard holds only the newest copy.
			for (int i = 0; i < LevelEditor.clipboard.Count(); i++)
			{
				Entity entity = LevelEditor.clipboard.Get(i);
				ConditionalModifier modifier = entity.GetComponentById<ConditionalModifier>(ConditionalModifier.TypeId);
				modifier.CanApply = true;
				modifier.apply(entity);
				Globals.Text.DestroyEntity(entity);
			}
			// No refresh and no undo snapshot, because the clones leave the level straight away.
			this.CloneSelection(Vector2.zero, false, false);
			EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
			LevelEditor.clipboard.Clear();
			for (int j = 0; j < this.selectedEntities.Count; j++)
			{
				Entity entity = this.selectedEntities[j];
				TransformController transform = entity.GetComponentById<TransformController>(TransformController.TypeId);
				// Only entities with a TransformController are moved into the clipboard.
				if (transform != null)
				{
					LevelEditor.clipboard.Add(entity);
					eelevelObject.removeEntity(entity);
					transform.BaseObject.setActive(false);
					LevelEditor.GetClipboardHolder().addChild(transform.BaseObject, transform.GetPosition(), false);
					ConditionalModifier modifier = entity.GetComponentById<ConditionalModifier>(ConditionalModifier.TypeId);
					// CanApply stays false while the entity sits in the clipboard; paste turns it
					// on for each pasted clone, and the next copy turns it on before destroying.
					modifier.CanApply = false;
				}
			}
			this.DeselectAll(false);
		}

		/// <summary>
		/// Pastes fresh clones of the clipboard entities, so the same clipboard can be pasted
		/// again. The clones keep the stored positions, go into the current layer and become the
		/// new selection. One undo snapshot covers the whole paste, and the graph build is queued
		/// as a job.
		/// </summary>
		private void PasteFromClipboard()
		{
			GraphBuildHandler graphHandler = new GraphBuildHandler();
			this.DeselectAll(false);
			graphHandler.levelObject = (EELevelObject)LevelObject.getLevelObject();
			for (int i = 0; i < LevelEditor.clipboard.Count(); i++)
			{
				Entity entity = this.CloneEntity(LevelEditor.clipboard.Get(i), default(Vector2));
				graphHandler.levelObject.addEntity(this.currentLayer, entity);
				this.Select(entity, false, false);
				TransformController transform = entity.GetComponentById<TransformController>(TransformController.TypeId);
				if (transform != null)
				{
					transform.BaseObject.setActive(true);
					ConditionalModifier modifier = entity.GetComponentById<ConditionalModifier>(ConditionalModifier.TypeId);
					modifier.CanApply = true;
				}
			}
			graphHandler.levelObject.updateZOrder();
			this.RefreshAfterSelect();
			this.SaveTempLevelSnapshot(true);
			Globals.PrimaryTicker.CreateJob(0, new VoidAction(graphHandler.BuildGraph), "buildGraph", false, 0);
		}

		/// <summary>
		/// Handles editing keys while the game is not started. Dot commands use the single
		/// selection reported by CheatController, while the other commands act on selectedEntities.
		/// The dot Delete, Insert, Ctrl+C and Ctrl+V branches return early, so those keys go no
		/// further.
		/// </summary>
		private void HandleEditKey(KeyDownEvent keyDownEvent)
		{
			if (Globals.IsStarted)
			{
				return;
			}
			BaseEntity selected = CheatController.GetKeyCheats().GetSingleSelected();
			// With a dot selected, Delete removes that dot's spot, calls ReplaceDot on the
			// entity's registry and clears the dot selection; the entity itself stays.
			if (keyDownEvent.myKeyCode == KeyCode.Delete && selected != null && this.selectedDot != null)
			{
				this.RemoveDotSpot(this.selectedDot);
				selected.GetComponentById<DotRegistry>(DotRegistry.TypeId).ReplaceDot(this.selectedDot);
				this.ClearSelectedDot();
				this.editorWindow.RevealAdditionalWindow();
				this.SaveTempLevelSnapshot(true);
				return;
			}
			if (keyDownEvent.myKeyCode == KeyCode.Insert || (Globals.Windows.isAnyControlPressed() && keyDownEvent.myKeyCode == KeyCode.I))
			{
				if (selected != null)
				{
					DotRegistry registry = selected.GetComponentById<DotRegistry>(DotRegistry.TypeId);
					if (registry != null)
					{
						Dot dot = new Dot();
						dot.myId = Globals.GetElapsedNanoseconds();
						SerializerReference reference = selected.GetComponentById<SerializerReference>(SerializerReference.TypeId);
						dot.myOwner = reference.Serializer.getObjectType();
						registry.AddDot(dot);
						this.CreateSpotForDot(selected, dot, this);
						this.SelectDotSpot(dot);
						this.SaveTempLevelSnapshot(true);
						return;
					}
				}
			}
			// Ctrl+C needs at least one selected entity, but Ctrl+V also works with an empty
			// selection.
			if (this.selectedEntities.Count > 0 && Globals.Windows.isAnyControlPressed() && keyDownEvent.myKeyCode == KeyCode.C)
			{
				this.CopySelectionToClipboard();
				return;
			}
			if (Globals.Windows.isAnyControlPressed() && keyDownEvent.myKeyCode == KeyCode.V)
			{
				this.PasteFromClipboard();
				return;
			}
			// Ctrl+] and Ctrl+[ reorder the selection across layers and save a snapshot; handling
			// then continues with the checks below.
			if (this.selectedEntities.Count > 0 && Globals.Windows.isAnyControlPressed())
			{
				if (keyDownEvent.myKeyCode == KeyCode.RightBracket)
				{
					EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
					eelevelObject.moveEntitiesTopUpOnLayers(this.selectedEntities);
					eelevelObject.updateZOrder();
					this.SaveTempLevelSnapshot(true);
				}
				else if (keyDownEvent.myKeyCode == KeyCode.LeftBracket)
				{
					EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
					eelevelObject.moveEntitiesTopDownOnLayers(this.selectedEntities);
					eelevelObject.updateZOrder();
					this.SaveTempLevelSnapshot(true);
				}
			}
			bool flag = false;
			// Digit keys 0–9 make that digit the current layer and move the selection into it. One
			// snapshot is saved after the loop, not one per key match.
			for (int i = 0; i < LevelEditor.layerKeys.Length; i++)
			{
				if (LevelEditor.layerKeys[i] == keyDownEvent.myKeyCode)
				{
					flag = true;
					this.SetCurrentLayer(i, true);
					this.MoveSelectedToLayer(i);
				}
			}
			if (flag)
			{
				this.SaveTempLevelSnapshot(true);
			}
			// Walks backwards because the Delete case removes the entity from selectedEntities
			// through Deselect.
			for (int i = this.selectedEntities.Count - 1; i >= 0; i--)
			{
				Entity entity = this.selectedEntities[i];
				this.ApplyKeyToEntity(keyDownEvent, entity);
			}
			// Home, End and Delete change positions or remove entities, so a graph rebuild is
			// queued with a delay argument of 100.
			if (keyDownEvent.myKeyCode == KeyCode.Home || keyDownEvent.myKeyCode == KeyCode.End || keyDownEvent.myKeyCode == KeyCode.Delete)
			{
				Globals.PrimaryTicker.CreateJob(100, new VoidAction(LevelEditor.RebuildGraph), "BuildGraphJob", false, 0);
			}
		}

		public int GetCurrentLayer()
		{
			return this.currentLayer;
		}

		/// <summary>
		/// The layers panel is refreshed only when updateUI is true and the layers panel is the one
		/// currently shown.
		/// </summary>
		public void SetCurrentLayer(int layer, bool updateUI = true)
		{
			this.currentLayer = layer;
			if (updateUI && this.editorWindow.GetAdditionalWindowType() == ActionKind.Layers)
			{
				this.editorWindow.RevealAdditionalWindow();
			}
		}

		/// <summary>
		/// Applies one key to one entity and returns false in every case. Delete passes recalculate
		/// true only for the last selected entity, so a multi-delete refreshes the panel once. Each
		/// deleted entity still saves its own snapshot.
		/// </summary>
		private bool ApplyKeyToEntity(KeyDownEvent keyDownEvent, Entity entity)
		{
			EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
			switch (keyDownEvent.myKeyCode)
			{
			case KeyCode.Delete:
			{
				this.Deselect(entity, this.selectedEntities.Count == 1);
				eelevelObject.removeEntity(entity);
				TransformController transform = entity.GetComponentById<TransformController>(TransformController.TypeId);
				transform.BaseObject.destroy();
				eelevelObject.updateZOrder();
				Globals.Text.DestroyEntity(entity);
				this.SaveTempLevelSnapshot(true);
				break;
			}
			case KeyCode.Home:
			{
				TransformController transform = entity.GetComponentById<TransformController>(TransformController.TypeId);
				// Home negates X, mirroring the entity across X = 0; End does the same for Y.
				// Example: X 3.5 becomes -3.5.
				transform.PositionX = -transform.PositionX;
				this.SaveTempLevelSnapshot(true);
				break;
			}
			case KeyCode.End:
			{
				TransformController transform = entity.GetComponentById<TransformController>(TransformController.TypeId);
				transform.PositionY = -transform.PositionY;
				this.SaveTempLevelSnapshot(true);
				break;
			}
			case KeyCode.H:
			{
				// The cast needs the entity's animator to be a MeshAnimatorImpl.
				MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
				((MeshAnimatorImpl)meshAnimation.Animator).tiling(150f, 180f);
				this.SaveTempLevelSnapshot(true);
				break;
			}
			}
			return false;
		}

		/// <summary>
		/// Shift multiplies both steps by ten. Example: dx -0.01 with shiftPressed true moves X by
		/// -0.1.
		/// </summary>
		private void MoveEntity(BaseEntity entity, bool shiftPressed, float dx, float dy)
		{
			if (shiftPressed)
			{
				dx *= 10f;
				dy *= 10f;
			}
			TransformController transform = entity.GetComponentById<TransformController>(TransformController.TypeId);
			transform.PositionX += dx;
			transform.PositionY += dy;
		}

		/// <summary>
		/// Handles Ctrl+S, Ctrl+F, Ctrl+A, Ctrl+Z and Alt/Ctrl+O, then passes every key, handled or
		/// not, on to HandleEditKey.
		/// </summary>
		public void HandleShortcutKey(KeyDownEvent keyDownEvent)
		{
			switch (keyDownEvent.myKeyCode)
			{
			case KeyCode.S:
				if (Globals.Windows.isAnyControlPressed())
				{
					// When canSave is false, an info window opens instead of saving; ToggleEditor
					// sets canSave back to true.
					if (this.canSave)
					{
						this.SaveLevel(null);
					}
					else
					{
						InfoWindow infoWindow = Globals.Windows.openWindow<InfoWindow>(Str.create(GameSettings.InfoWindowPath()), WindowType.System, default(Vector3), null);
						infoWindow.setHeadText("Уровень не может быть сохранен!");
						infoWindow.setInfoText("Необходимо перезагрузить уровень или перезайти в редактор");
					}
				}
				break;
			case KeyCode.F:
				// Uses the object type chosen in the editor window; FillScreenWithEntity refuses
				// spot types.
				if (Globals.Windows.isAnyControlPressed() && !Str.isNullOrEmpty(this.editorWindow.GetSelectedObject()))
				{
					this.FillScreenWithEntity(this.editorWindow.GetSelectedObject());
					this.SaveTempLevelSnapshot(true);
				}
				break;
			case KeyCode.A:
			{
				if (Globals.Windows.isAnyControlPressed())
				{
					// Shift makes Select force the entities in, so frozen and hidden layers are
					// included. Without Shift, IsSelectable skips them.
					bool flag = Globals.Windows.isAnyShiftPressed();
					this.DeselectAll(true);
					EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
					for (int i = 0; i < GameSettings.LayersNumber(); i++)
					{
						List<Entity> entities = eelevelObject.getEntities(i);
						this.SelectRange(entities, flag, true);
					}
				}
				break;
			}
			case KeyCode.Z:
				// The selection is cleared before the reload because the loaded level brings new
				// entity objects.
				if (Globals.Windows.isAnyControlPressed())
				{
					this.DeselectAll(true);
					if (Globals.Windows.isAnyShiftPressed())
					{
						this.Redo();
					}
					else
					{
						this.Undo();
					}
				}
				break;
			case KeyCode.O:
				// Alt+O sorts the current layer with OrderComparer and recomputes its z order, but
				// not when it is the highest layer index. Ctrl+O sorts every layer. Both need the
				// layers panel to be open.
				if (Globals.Windows.isAnyAltPressed() && this.editorWindow.GetAdditionalWindowType() == ActionKind.Layers)
				{
					EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
					int layer = this.GetCurrentLayer();
					if (layer < GameSettings.LayersNumber() - 1)
					{
						List<Entity> entities = eelevelObject.getEntities(layer);
						entities.Sort(new OrderComparer<Entity>());
						eelevelObject.updateZOrder(layer);
						this.SaveTempLevelSnapshot(true);
					}
				}
				else if (Globals.Windows.isAnyControlPressed() && this.editorWindow.GetAdditionalWindowType() == ActionKind.Layers)
				{
					EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
					for (int j = 0; j < GameSettings.LayersNumber(); j++)
					{
						List<Entity> list = eelevelObject.getEntities(j);
						list.Sort(new OrderComparer<Entity>());
					}
					this.SaveTempLevelSnapshot(true);
					eelevelObject.updateZOrder();
				}
				break;
			}
			this.HandleEditKey(keyDownEvent);
		}

		/// <summary>
		/// Tiles the visible area with copies of a mesh type, placing four mirrored copies per grid
		/// cell. The cell size is the hover-collider size of the first entity made. Example: size
		/// (2,1) and right-top point (4,2) give centres at x ±1, ±3 and y ±0.5, ±1.5, which is 16
		/// entities.
		/// </summary>
		private void FillScreenWithEntity(Str type)
		{
			List<Str> spotTypeNames = EELevelObject.getSpotTypeNames();
			int num = spotTypeNames.IndexOf(type);
			if (num != -1)
			{
				return;
			}
			// The size is zero on the very first inner pass, but it is measured before either loop
			// adds it, so both increments use the real size.
			Vector3 zero = new Vector3();
			Vector3 vector = zero;
			for (float num2 = 0f; num2 < CameraUtils.getRightTopPoint().y; num2 += vector.y)
			{
				for (float num3 = 0f; num3 < CameraUtils.getRightTopPoint().x; num3 += vector.x)
				{
					Entity entity = this.CreateEntity(type);
					if (vector == zero)
					{
						MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
						MeshAnimator animator = meshAnimation.Animator;
						vector = animator.getHoverCollider().bounds.size;
					}
					this.PlaceEntity(entity, num3 + vector.x / 2f, num2 + vector.y / 2f);
					entity = this.CreateEntity(type);
					this.PlaceEntity(entity, num3 + vector.x / 2f, -num2 - vector.y / 2f);
					entity = this.CreateEntity(type);
					this.PlaceEntity(entity, -num3 - vector.x / 2f, num2 + vector.y / 2f);
					entity = this.CreateEntity(type);
					this.PlaceEntity(entity, -num3 - vector.x / 2f, -num2 - vector.y / 2f);
				}
			}
		}

		/// <summary>
		/// Converts a world point into the level's local coordinates by subtracting the level
		/// position and dividing by zoom. Example: zoom 0.5, level at x 2 and world x 3 give local
		/// X (3 − 2) / 0.5 = 2. The level's scale is 1 while the entity is added and set up, then
		/// goes back to the zoom.
		/// </summary>
		private void PlaceEntity(Entity entity, float x, float y)
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject == null)
			{
				return;
			}
			Vector3 position = LevelObject.getLevelObject().transform.position;
			LevelObject.getLevelObject().transform.localScale = Vector3.one;
			eelevelObject.addEntity(this.currentLayer, entity);
			TransformController transform = entity.GetComponentById<TransformController>(TransformController.TypeId);
			transform.PositionX = (x - position.x) / LevelEditor.zoom;
			transform.PositionY = (y - position.y) / LevelEditor.zoom;
			this.SetupEntityInteraction(entity);
			eelevelObject.updateZOrder();
			LevelObject.getLevelObject().transform.localScale = new Vector3(LevelEditor.zoom, LevelEditor.zoom, 1f);
		}

		/// <summary>
		/// Turns the mouse point into world space with the main camera before placing the entity.
		/// The new entity becomes the only selection.
		/// </summary>
		public BaseEntity CreateEntityAtMouse(Str type)
		{
			Entity entity = this.CreateEntity(type);
			Vector3 vector = Globals.Windows.getMousePoint();
			vector = Globals.MainCamera().ScreenToWorldPoint(vector);
			this.PlaceEntity(entity, vector.x, vector.y);
			this.SelectSingle(entity);
			this.SaveTempLevelSnapshot(true);
			return entity;
		}

		/// <summary>
		/// A name listed by getSpotTypeNames makes a spot entity from its index. Any other name is
		/// treated as a mesh animation resource.
		/// </summary>
		private Entity CreateEntity(Str type)
		{
			List<Str> spotTypeNames = EELevelObject.getSpotTypeNames();
			int num = spotTypeNames.IndexOf(type);
			Entity entity;
			if (num != -1)
			{
				entity = new SpotSerializer(num).createEntity(null);
			}
			else
			{
				entity = new MeshAnimatorSerializer(type).createEntity(null);
				SerializerReference reference = entity.GetComponentById<SerializerReference>(SerializerReference.TypeId);
				// New meshes are decor unless the DefaultDecor setting says false. They start on
				// their default sequence and get a collider so they can be clicked.
				reference.Serializer.isDecor = EditorConfig.GetBool("DefaultDecor", true);
				MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
				MeshAnimator animator = meshAnimation.Animator;
				animator.setSequence(animator.getDefaultSequence(), false);
				animator.addCollider(null);
			}
			return entity;
		}

		/// <summary>
		/// Sets every level spot back to the frame of its type, clearing the frame-3 highlight set
		/// by HighlightNearestSpot.
		/// </summary>
		private void ResetSpotFrames()
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject == null)
			{
				return;
			}
			IIndexedCollection<BaseEntity> levelSpots = eelevelObject.getSpots();
			for (int i = 0; i < levelSpots.Count(); i++)
			{
				SpotReference spotReference = levelSpots.Get(i).GetComponentById<SpotReference>(SpotReference.TypeId);
				spotReference.Spot.setFrame(spotReference.Spot.getType());
			}
		}

		/// <summary>
		/// Cancels any pending highlight job before creating a new one, so no more than one is
		/// pending at a time.
		/// </summary>
		private void ScheduleNearestSpotHighlight()
		{
			if (this.highlightJob != null)
			{
				Globals.PrimaryTicker.CancelJob(this.highlightJob);
			}
			this.highlightJob = Globals.PrimaryTicker.CreateJob(0, new VoidAction(this.HighlightNearestSpotsForSelection), "ShowNearestSpotForSelectedEntityJob", false, 0);
		}

		/// <summary>
		/// The last undo entry is the current state, so undo needs at least two entries. Example:
		/// undo [4,5,6] becomes [4,5], 6 goes to redo, and snapshot 5 is loaded. The load is
		/// asynchronous; LevelReloadHandler restores the level number and calls ToggleEditor when
		/// the level arrives.
		/// </summary>
		private void Undo()
		{
			int num = LevelEditor.undoSnapshots.Count - 1;
			if (num > 0)
			{
				LevelReloadHandler handler = new LevelReloadHandler();
				handler.owner = this;
				LevelEditor.redoSnapshots.Add(LevelEditor.undoSnapshots[num]);
				LevelEditor.undoSnapshots.RemoveAt(num);
				string text = Globals.PersistentDataPath() + "/editor/tempLevel/" + LevelEditor.undoSnapshots[num - 1];
				text += "/level.txt";
				this.DeselectAll(false);
				Globals.LoadGameData(false);
				// Pausing first makes the later ToggleEditor take its open-editor branch.
				Globals.IsPaused(true);
				Globals.Levels.loadLevelAsync(Str.create(text), 0, false, true);
				handler.levelNum = LevelObject.getLevelObject().getLevelNum();
				handler.reloadListener = Globals.Events.registerListener<LevelLoadedEvent>(new EventCallback<LevelLoadedEvent>(handler.OnReloadLoaded), false);
			}
		}

		/// <summary>
		/// Moves the newest redo entry back onto the undo list and loads it. Example: redo [6] and
		/// undo [4,5] become undo [4,5,6], and snapshot 6 is loaded.
		/// </summary>
		private void Redo()
		{
			if (LevelEditor.redoSnapshots.Count > 0)
			{
				RedoLevelHandler handler = new RedoLevelHandler();
				handler.owner = this;
				int last = LevelEditor.redoSnapshots.Count - 1;
				int num = LevelEditor.redoSnapshots[last];
				LevelEditor.undoSnapshots.Add(num);
				LevelEditor.redoSnapshots.RemoveAt(last);
				string text = Globals.PersistentDataPath() + "/editor/tempLevel/" + num;
				text += "/level.txt";
				this.DeselectAll(false);
				Globals.LoadGameData(false);
				Globals.IsPaused(true);
				Globals.Levels.loadLevelAsync(Str.create(text), 0, false, true);
				handler.levelNum = LevelObject.getLevelObject().getLevelNum();
				handler.redoListener = Globals.Events.registerListener<LevelLoadedEvent>(new EventCallback<LevelLoadedEvent>(handler.OnRedoLoaded), false);
			}
		}

		/// <summary>
		/// Writes the whole level as JSON to &lt;persistent
		/// data&gt;/editor/tempLevel/&lt;counter&gt;/level.txt and appends the counter to the undo
		/// list. Every call clears the redo list, so redo works only straight after undo. modified
		/// takes updateHistory even when no level object is present.
		/// </summary>
		public void SaveTempLevelSnapshot(bool updateHistory = true)
		{
			this.modified = updateHistory;
			LevelEditor.redoSnapshots.Clear();
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject != null)
			{
				string text = Globals.PersistentDataPath() + "/editor/tempLevel/" + LevelEditor.snapshotCounter;
				Directory.CreateDirectory(text);
				text += "/level.txt";
				TextFileWriter file = new TextFileWriter(text);
				JsonSerializer jsonSerializer = new JsonSerializer();
				eelevelObject.serialize(jsonSerializer);
				file.write(jsonSerializer.serialize());
				LevelEditor.undoSnapshots.Add(LevelEditor.snapshotCounter);
				// The counter is static and only grows, so each snapshot gets a new folder.
				LevelEditor.snapshotCounter++;
			}
		}

		/// <summary>
		/// Each entity gets its own DragHandlers object, which ties the drag and click callbacks to
		/// that entity and this editor.
		/// </summary>
		private void SetupEntityInteraction(Entity entity)
		{
			DragHandlers handlers = new DragHandlers();
			handlers.entity = entity;
			handlers.owner = this;
			SpotHelper.SetupDragAndClick(handlers.entity, new VoidCallback(handlers.OnDragClick), new VoidCallback(handlers.OnDragBegin), new DragDropHelper.DragDelegate(handlers.OnDragMove), new VoidCallback(handlers.OnDragEnd), new VoidCallback(handlers.OnDragSelectEntity), new VoidCallback(handlers.OnDragHover));
		}

		/// <summary>
		/// Clones through the entity's serializer, turns on the clone's hover collider, sets its
		/// position to the source's position plus offset and wires up drag handling. The clone is
		/// not added to the level; the caller does that.
		/// </summary>
		private Entity CloneEntity(Entity entity, Vector2 offset = default(Vector2))
		{
			Entity clone = (Entity)entity.GetComponentById<SerializerReference>(SerializerReference.TypeId).Serializer.cloneEntity();
			SpotHelper.SetHoverColliderEnabled(clone, true);
			TransformController transform = entity.GetComponentById<TransformController>(TransformController.TypeId);
			TransformController cloneTransform = clone.GetComponentById<TransformController>(TransformController.TypeId);
			cloneTransform.PositionX = transform.PositionX + offset.x;
			cloneTransform.PositionY = transform.PositionY + offset.y;
			this.SetupEntityInteraction(clone);
			return clone;
		}

		/// <summary>
		/// Copies the selection first because DeselectAll empties it. Each clone goes into its
		/// source's layer, read from ResetCounter, and is selected, so the clones replace the
		/// originals as the selection.
		/// </summary>
		private void CloneSelection(Vector2 offset = default(Vector2), bool recalculate = true, bool updateHistory = true)
		{
			List<Entity> list = new List<Entity>(this.selectedEntities);
			this.DeselectAll(false);
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					ResetCounter layer = list[i].GetComponentById<ResetCounter>(ResetCounter.TypeId);
					Entity clone = this.CloneEntity(list[i], offset);
					eelevelObject.addEntity(layer.Value, clone);
					this.Select(clone, false, false);
				}
				eelevelObject.updateZOrder();
				if (recalculate)
				{
					this.RefreshAfterSelect();
				}
				if (updateHistory)
				{
					this.SaveTempLevelSnapshot(true);
				}
			}
		}

		/// <summary>
		/// Hides the selector and hotzone before dropping the entity from the list. recalculate
		/// false lets batch callers refresh once at the end.
		/// </summary>
		private void Deselect(Entity entity, bool recalculate = true)
		{
			SpotHelper.SetSelectorVisible(entity, false, this);
			LevelEditor.SetHotzoneVisible(entity, false);
			this.selectedEntities.Remove(entity);
			if (recalculate)
			{
				this.RefreshAfterDeselect();
			}
		}

		/// <summary>
		/// Iterates backwards because Deselect removes from the list being walked.
		/// </summary>
		private void DeselectAll(bool recalculate = true)
		{
			for (int i = this.selectedEntities.Count - 1; i >= 0; i--)
			{
				Entity entity = this.selectedEntities[i];
				this.Deselect(entity, false);
			}
			if (recalculate)
			{
				this.RefreshAfterDeselect();
			}
		}

		/// <summary>
		/// Deselects only the entities whose ResetCounter value equals layer.
		/// </summary>
		public void ClearLayerSelection(int layer, bool recalculate = true)
		{
			for (int i = this.selectedEntities.Count - 1; i >= 0; i--)
			{
				if (this.selectedEntities[i].GetComponentById<ResetCounter>(ResetCounter.TypeId).Value == layer)
				{
					this.Deselect(this.selectedEntities[i], false);
				}
			}
			if (recalculate)
			{
				this.RefreshAfterDeselect();
			}
		}

		/// <summary>
		/// With one entity left it also schedules the nearest-spot highlight. With none it resets
		/// spot frames and hides the panel. Only that last branch checks editorWindow for null.
		/// </summary>
		private void RefreshAfterDeselect()
		{
			if (this.selectedEntities.Count == 1)
			{
				this.ScheduleNearestSpotHighlight();
				this.editorWindow.RevealAdditionalWindow();
				return;
			}
			if (this.selectedEntities.Count > 1)
			{
				this.editorWindow.RevealAdditionalWindow();
				return;
			}
			this.ResetSpotFrames();
			if (this.editorWindow != null)
			{
				this.editorWindow.HideAdditionalWindow();
			}
		}

		public void SelectSingle(Entity entity)
		{
			this.DeselectAll(false);
			this.Select(entity, false, true);
		}

		/// <summary>
		/// force skips the frozen/hidden test. The entity is added without a membership check, and
		/// callers that may meet it twice, like the rubber-band and drag handlers, check Contains
		/// or IndexOf first.
		/// </summary>
		private void Select(Entity entity, bool force = false, bool recalculate = true)
		{
			if (force || this.IsSelectable(entity))
			{
				this.selectedEntities.Add(entity);
				SpotHelper.SetSelectorVisible(entity, true, this);
				LevelEditor.SetHotzoneVisible(entity, true);
			}
			if (recalculate)
			{
				this.RefreshAfterSelect();
			}
		}

		/// <summary>
		/// Hiding sets the hotzone parts to alpha 0. Showing sets alpha 0.5 only when
		/// ShowHotzoneCheckbox is on, and otherwise changes nothing.
		/// </summary>
		private static void SetHotzoneVisible(Entity entity, bool showHotzone)
		{
			if (!showHotzone || EditorConfig.GetBool("ShowHotzoneCheckbox", false))
			{
				MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
				if (meshAnimation != null)
				{
					List<SequencePart> parts = meshAnimation.Animator.getParts();
					for (int i = 0; i < parts.Count; i++)
					{
						if (parts[i].mySequencePart.PartType == PartTypeEnum.hotzone)
						{
							if (showHotzone)
							{
								parts[i].mySequencePart.RendererHolder.setAlpha(0.5f);
							}
							else
							{
								parts[i].mySequencePart.RendererHolder.setAlpha(0f);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Selects without refreshing per entity, then refreshes once when recalculate is set.
		/// </summary>
		private void SelectRange(IEnumerable<Entity> entities, bool force = false, bool recalculate = true)
		{
			foreach (Entity entity in entities)
			{
				this.Select(entity, force, false);
			}
			if (recalculate)
			{
				this.RefreshAfterSelect();
			}
		}

		/// <summary>
		/// Same branches as RefreshAfterDeselect, except the empty case hides the panel before
		/// resetting the spot frames.
		/// </summary>
		private void RefreshAfterSelect()
		{
			if (this.selectedEntities.Count == 1)
			{
				this.ScheduleNearestSpotHighlight();
				this.editorWindow.RevealAdditionalWindow();
				return;
			}
			if (this.selectedEntities.Count > 1)
			{
				this.editorWindow.RevealAdditionalWindow();
				return;
			}
			this.editorWindow.HideAdditionalWindow();
			this.ResetSpotFrames();
		}

		/// <summary>
		/// An entity is selectable when its layer, taken from ResetCounter, is not frozen and is
		/// visible.
		/// </summary>
		private bool IsSelectable(BaseEntity entity)
		{
			ResetCounter layer = entity.GetComponentById<ResetCounter>(ResetCounter.TypeId);
			return !this.IsLayerFrozen(layer.Value) && this.IsLayerHidden(layer.Value);
		}

		/// <summary>
		/// Opens or closes the editor depending on the pause state. When paused it clears the
		/// selection, stops manuscript execution, opens the editor window with a rubber band, wires
		/// drag handling onto every entity and queues a graph build. When not paused it clears key
		/// cheats, closes the window, restores the cursor and manuscript execution, and destroys
		/// this editor.
		/// </summary>
		public void ToggleEditor()
		{
			this.selectedEntities.Clear();
			this.ClearSelectedDot();
			this.canSave = true;
			Globals.GetBootManager().showUI(!Globals.IsPaused());
			if (Globals.IsPaused())
			{
				BuildGraphJobHandler graphHandler = new BuildGraphJobHandler();
				ManuscriptEngine.allowExecution(false);
				this.editorWindow = Globals.Windows.openWindow<LevelEditorWindow>(LevelEditorWindow.WindowName, WindowType.HUD, default(Vector3), null);
				LevelEditor.rubberBand = this.editorWindow.addComponent<RubberBand>();
				this.editorWindow.addComponent<WorkScreen4x3>();
				graphHandler.levelObject = LevelObject.getLevelObject() as EELevelObject;
				if (graphHandler.levelObject != null)
				{
					for (int i = 0; i < GameSettings.LayersNumber(); i++)
					{
						List<Entity> entities = graphHandler.levelObject.getEntities(i);
						for (int j = 0; j < entities.Count; j++)
						{
							Entity entity = entities[j];
							this.SetupEntityInteraction(entity);
						}
					}
					Globals.PrimaryTicker.CreateJob(0, new VoidAction(graphHandler.BuildGraph), "buildGraph", false, 0);
				}
				Globals.Cursor.resetCursor();
				GameTime.SetPaused(false);
				return;
			}
			CheatController.ClearKeyCheats();
			this.editorWindow.destroy();
			Globals.Cursor.setCursor(0);
			ManuscriptEngine.allowExecution(true);
			this.destroy();
		}

		/// <summary>
		/// Replays the level through the boot manager; ReplayLevelHandler reopens the editor once
		/// the level has loaded.
		/// </summary>
		public void ReplayLevel()
		{
			ReplayLevelHandler handler = new ReplayLevelHandler();
			handler.owner = this;
			this.DeselectAll(false);
			Globals.LoadGameData(false);
			Globals.IsPaused(true);
			Globals.GetBootManager().replayLevel();
			handler.replayListener = Globals.Events.registerListener<LevelLoadedEvent>(new EventCallback<LevelLoadedEvent>(handler.OnReplayLoaded), false);
		}

		/// <summary>
		/// Remembers the selection as (layer, index) pairs before reloading, because the reload
		/// creates new entity objects that RestoreSelection can then find by position.
		/// </summary>
		public void ReloadTempLevel()
		{
			this.SaveSelection();
			this.DeselectAll(false);
			Globals.LoadGameData(false);
			LevelObject levelObject = LevelObject.getLevelObject();
			if (levelObject != null)
			{
				TempLevelLoadHandler handler = new TempLevelLoadHandler();
				handler.owner = this;
				Globals.IsPaused(true);
				Globals.Levels.loadLevelAsync(Str.create("Data/Levels/tempLevel"), 0, true, false);
				handler.tempLoadListener = Globals.Events.registerListener<LevelLoadedEvent>(new EventCallback<LevelLoadedEvent>(handler.OnTempLevelLoaded), false);
			}
		}

		/// <summary>
		/// Example: the third entity in layer 2 is saved as (2, 2). An entity missing from its
		/// layer list is saved with index -1, which RestoreSelection skips.
		/// </summary>
		private void SaveSelection()
		{
			this.savedSelection.Clear();
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject == null)
			{
				return;
			}
			for (int i = 0; i < this.selectedEntities.Count; i++)
			{
				int layer = this.selectedEntities[i].GetComponentById<ResetCounter>(ResetCounter.TypeId).Value;
				this.savedSelection.Add(new KeyValuePair<int, int>(layer, eelevelObject.getEntities(layer).IndexOf(this.selectedEntities[i])));
			}
		}

		/// <summary>
		/// Indices outside a layer's current list are ignored, so a layer that changed restores
		/// only what still fits. It clears the saved pairs and refreshes once at the end.
		/// </summary>
		public void RestoreSelection()
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject == null)
			{
				return;
			}
			for (int i = 0; i < this.savedSelection.Count; i++)
			{
				List<Entity> entities = eelevelObject.getEntities(this.savedSelection[i].Key);
				int index = this.savedSelection[i].Value;
				if (index >= 0 && index < entities.Count)
				{
					this.Select(entities[index], false, false);
				}
			}
			this.savedSelection.Clear();
			this.RefreshAfterSelect();
		}

		/// <summary>
		/// Saves to a file named with a three-digit level number, for example level 7 becomes
		/// level007.txt. modified is cleared even when saving is refused. action runs only after a
		/// successful save; an exception is registered and shown in an info window instead.
		/// </summary>
		public void SaveLevel(VoidCallback action = null)
		{
			this.modified = false;
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject == null || !this.canSave)
			{
				return;
			}
			try
			{
				eelevelObject.save("Assets/Resources/Common/Data/Levels/level" + StringUtils.intToStrWithLeadingZeros(eelevelObject.getLevelNum(), 3) + ".txt");
				if (action != null)
				{
					action();
				}
			}
			catch (Exception ex)
			{
				Globals.Errors.registerException(ex, string.Empty);
				InfoWindow infoWindow = Globals.Windows.openWindow<InfoWindow>(Str.create(GameSettings.InfoWindowPath()), WindowType.System, default(Vector3), null);
				infoWindow.setHeadText("Ошибка при сохранении уровня!");
				infoWindow.setInfoText(ex.Message);
			}
		}

		public void SaveTempFile()
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject == null)
			{
				return;
			}
			EditorFactories.Logger.Log("Save level to temp file started", new object[0]);
			// Writes the current level to a fixed temp file; DeleteTempFile removes the same path.
			eelevelObject.save("Assets/Resources/Common/Data/Levels/tempLevel.txt");
			EditorFactories.Logger.Log("Save level to temp file finished", new object[0]);
		}

		public void DeleteTempFile()
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject == null)
			{
				return;
			}
			string text = "Assets/Resources/Common/Data/Levels/tempLevel.txt";
			// Deletes only when the file exists, so a second call does nothing.
			if (File.Exists(text))
			{
				File.Delete(text);
			}
		}

		public void ClearSelectedDot()
		{
			this.selectedDot = null;
		}

		/// <summary>
		/// Unpausing before ToggleEditor makes it take the closing branch, which destroys this
		/// editor.
		/// </summary>
		public void CloseEditor()
		{
			EditorFactories.Logger.Log("Close Level Editor", new object[0]);
			this.DeselectAll(false);
			Globals.IsPaused(false);
			this.ToggleEditor();
		}

		/// <summary>
		/// Spots are matched by name, which CreateSpotForDot sets to the dot id as text. Only the
		/// first match is removed and destroyed.
		/// </summary>
		public void RemoveDotSpot(Dot dot)
		{
			string value = dot.myId.ToString();
			for (int i = 0; i < this.spots.Count(); i++)
			{
				if (this.spots.Get(i).name == value)
				{
					this.spots.RemoveAt(i).destroy();
					return;
				}
			}
		}

		public Spot FindSpotForDot(Dot dot)
		{
			string value = dot.myId.ToString();
			for (int i = 0; i < this.spots.Count(); i++)
			{
				if (this.spots.Get(i).name == value)
				{
					return this.spots.Get(i);
				}
			}
			return null;
		}

		/// <summary>
		/// A DotColor_&lt;data&gt; setting overrides the frame colour; an empty or missing value
		/// falls back to GetDotFrame.
		/// </summary>
		public void UpdateDotColor(Dot dot)
		{
			Spot spot = this.FindSpotForDot(dot);
			if (spot != null)
			{
				string @string = EditorConfig.GetString("DotColor_" + dot.myData.String, string.Empty);
				if (string.IsNullOrEmpty(@string))
				{
					spot.setFrame(this.GetDotFrame(dot));
				}
				else
				{
					spot.setCustomColor(@string);
				}
			}
		}

		/// <summary>
		/// Picks the spot frame from the dot's state: 4 when moved, 0 when it exists, 3 otherwise.
		/// Moved is checked first, so a moved dot gets 4 even if it also exists.
		/// </summary>
		public int GetDotFrame(Dot dot)
		{
			if (DotRegistry.IsMoved(dot))
			{
				return 4;
			}
			if (DotRegistry.Exists(dot))
			{
				return 0;
			}
			return 3;
		}

		/// <summary>
		/// Copies the dot's stored local position onto its spot, if one exists.
		/// </summary>
		public void PositionSpotForDot(BaseEntity entity, Dot dot)
		{
			Spot spot = this.FindSpotForDot(dot);
			if (spot != null)
			{
				float x = dot.myPosition.x;
				float y = dot.myPosition.y;
				spot.transform.localPosition = new Vector3(x, y, dot.myPosition.z);
			}
		}

		/// <summary>
		/// Builds the draggable Spot marker for a dot and adds it to spots; dots not visible in the
		/// editor get none. The spot sits under the entity at the dot's local x and y with z forced
		/// to 0. Dragging moves it through OnDotDragged, and the drop callback writes the position
		/// back into the dot. Selector and spawn dots get extra child visuals.
		/// </summary>
		public void CreateSpotForDot(BaseEntity entity, Dot dot, ISpotLocator callback)
		{
			DotSpotHandler handler = new DotSpotHandler();
			handler.dot = dot;
			handler.entity = entity;
			handler.dotHandler = callback;
			handler.owner = this;
			if (!handler.dot.myIsVisibleInEditor)
			{
				return;
			}
			MeshAnimation meshAnimation = handler.entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			float x = handler.dot.myPosition.x;
			float y = handler.dot.myPosition.y;
			handler.spot = BaseObject.createObject<Spot>(null, true);
			handler.spot.setAlpha(0.75f);
			handler.spot.setup(0.1f, true);
			string @string = EditorConfig.GetString("DotColor_" + handler.dot.myData.String, string.Empty);
			if (string.IsNullOrEmpty(@string))
			{
				handler.spot.setFrame(this.GetDotFrame(handler.dot));
			}
			else
			{
				handler.spot.setCustomColor(@string);
			}
			// This name is the key used by FindSpotForDot, RemoveDotSpot and SelectDotSpot.
			handler.spot.name = handler.dot.myId.ToString();
			SpotHelper.AddSpotToObject(handler.entity, handler.spot);
			handler.spot.transform.localPosition = new Vector3(x, y, handler.dot.myPosition.z);
			TransformUtils.SetPositionZ(handler.spot.transform, 0f);
			handler.spot.addCollider();
			handler.spot.enableDD(true);
			handler.spot.setDDListeners(null, new DragDropHelper.DragDelegate(handler.OnDotDragged), this.CreateDotDragHandler(handler.entity, handler.dot, handler.spot, meshAnimation));
			handler.spot.myClickDelegate = new VoidCallback(handler.OnDotClicked);
			this.spots.Add(handler.spot);
			// Selector dots get a selector animation as the spot's child, placed at the entity's z
			// plus 0.001. It is rescaled each time the entity's GroupMembership reports a change.
			if (handler.dot.myData == SystemStrings.str_smallSelector || handler.dot.myData == SystemStrings.str_bigSelector)
			{
				SelectorScaleHandler scaleHandler = new SelectorScaleHandler();
				Str value;
				if (handler.dot.myData == SystemStrings.str_smallSelector)
				{
					value = SystemStrings.str_selectorSmallMAName;
				}
				else
				{
					value = SystemStrings.str_selectorMAName;
				}
				scaleHandler.animator = AnimatorRegistry.createFromResource(value, false, false);
				scaleHandler.animator.setSequence(scaleHandler.animator.getDefaultSequence(), false);
				handler.spot.addChild(scaleHandler.animator, default(Vector3), false);
				TransformUtils.SetPositionZ(scaleHandler.animator.transform, meshAnimation.Animator.transform.position.z + 0.001f);
				scaleHandler.animator.removeCollider();
				scaleHandler.transformComponent = handler.entity.GetComponentById<TransformController>(TransformController.TypeId);
				scaleHandler.sizeComponent = handler.entity.GetComponentById<GroupMembership>(GroupMembership.TypeId);
				scaleHandler.isSmallSelector = handler.dot.myData == SystemStrings.str_smallSelector;
				scaleHandler.UpdateSelectorScale();
				scaleHandler.sizeComponent.Changed = new VoidCallback(scaleHandler.UpdateSelectorScale);
				return;
			}
			// Spawn dots show a preview of the object that the entity's create-object action would
			// spawn at that dot.
			if (handler.dot.myData == SystemStrings.str_spawn_item)
			{
				this.AttachActionObject(handler.entity, handler.spot, SystemStrings.str_itemProduction, SystemStrings.str_spawn_item);
				return;
			}
			if (handler.dot.myData == SystemStrings.str_spawn_character)
			{
				this.AttachActionObject(handler.entity, handler.spot, SystemStrings.str_ownerspawn, SystemStrings.str_spawn_character);
			}
		}

		public UnorderedList<Spot> GetSpots()
		{
			return this.spots;
		}

		/// <summary>
		/// Looks up the descriptor keyed '&lt;animator name&gt;#&lt;current sequence&gt;', for
		/// example 'Crate#idle', then the named feature and its createObject action. Returns
		/// quietly when any of these is missing or the action targets another dot.
		/// </summary>
		public void AttachActionObject(BaseEntity entity, Spot spot, Str createObjectName, Str dotName)
		{
			MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			string value = meshAnimation.Animator.getName().String + "#" + meshAnimation.Animator.getCurrentSequenceName(false);
			GameObjectDescriptor gameObjectDescriptor = Globals.Descriptors.getGameObjectDescriptor(Str.create(value));
			if (gameObjectDescriptor == null)
			{
				return;
			}
			FeatureBase feature = gameObjectDescriptor.getFeature(createObjectName);
			if (feature == null)
			{
				return;
			}
			CreateObjectAction createObjectAction = feature.getActionByType(SystemStrings.str_createObject) as CreateObjectAction;
			if (createObjectAction == null || createObjectAction.getDot() != dotName)
			{
				return;
			}
			RemoveEntityHandler handler = new RemoveEntityHandler();
			handler.clonedEntity = createObjectAction.createNewEntity(false);
			// With copy-flip on, a negative owner scale flips the preview on the same axis.
			if (createObjectAction.getCopyFlip())
			{
				TransformController cloneTransform = handler.clonedEntity.GetComponentById<TransformController>(TransformController.TypeId);
				TransformController ownerTransform = entity.GetComponentById<TransformController>(TransformController.TypeId);
				if (ownerTransform.GetScaleX() < 0f)
				{
					cloneTransform.SetScaleX(-cloneTransform.GetScaleX());
				}
				if (ownerTransform.GetScaleY() < 0f)
				{
					cloneTransform.SetScaleY(-cloneTransform.GetScaleY());
				}
			}
			MeshAnimator animator = handler.clonedEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator;
			spot.addChild(animator, default(Vector3), false);
			Vector3 vector = Vector3.zero;
			DotRegistry registry = handler.clonedEntity.GetComponentById<DotRegistry>(DotRegistry.TypeId);
			if (registry != null)
			{
				Dot dot = registry.FindDotByData(SystemStrings.str_pivot);
				if (dot != null)
				{
					vector = dot.myPosition;
				}
			}
			// Placing the preview at minus its pivot dot puts the pivot on the spot, and the -0.01
			// z is negated as well. Example: pivot (0.3, -0.2) gives position (-0.3, 0.2, 0.01);
			// with no pivot dot the position is (0, 0, 0.01).
			handler.clonedEntity.GetComponentById<TransformController>(TransformController.TypeId).SetPosition(-TransformUtils.WithZ(vector, -0.01f));
			// With no collider, clicks reach the spot. The preview entity is destroyed when the
			// spot is.
			animator.removeCollider();
			spot.addDestroyHandler(new HookHandler(handler.OnRemoveRequested), null);
		}

		/// <summary>
		/// Ignored during an entity drag. Shows only the matching spot, hides the rest and fires
		/// DotSelectedEvent, which HandleDotSelected turns into selectedDot and the properties
		/// panel.
		/// </summary>
		public void SelectDotSpot(Dot dot)
		{
			if (this.dragging)
			{
				return;
			}
			string value = dot.myId.ToString();
			for (int i = 0; i < this.spots.Count(); i++)
			{
				if (this.spots.Get(i).name == value)
				{
					this.spots.Get(i).setActive(true);
					Globals.Events.fireEvent<DotSelectedEvent>(new DotSelectedEvent(dot));
				}
				else
				{
					this.spots.Get(i).setActive(false);
				}
			}
		}

		/// <summary>
		/// The lock is kept in EditorConfig under a key built from the dot id, not on the dot
		/// itself.
		/// </summary>
		public static void SetDotMovingLocked(Dot dot, bool locked)
		{
			EditorConfig.SetBool("DotMovingLocked#id=" + dot.myId, locked, true);
		}

		public static bool IsDotMovingLocked(Dot dot)
		{
			return EditorConfig.GetBool("DotMovingLocked#id=" + dot.myId, false);
		}

		/// <summary>
		/// Returns the drop callback for a dot spot; it writes the spot's position back into the
		/// dot.
		/// </summary>
		public VoidCallback CreateDotDragHandler(BaseEntity entity, Dot dot, Spot spot, MeshAnimation owner)
		{
			DotMoveHandler handler = new DotMoveHandler();
			handler.entity = entity;
			handler.dot = dot;
			handler.spot = spot;
			handler.owner = this;
			return new VoidCallback(handler.OnDotMoved);
		}

		/// <summary>
		/// Frame 3 marks the level spot nearest position, and ResetSpotFrames clears it again. An
		/// index of -1 means no spot was found.
		/// </summary>
		public void HighlightNearestSpot(Vector3 position)
		{
			EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
			if (eelevelObject != null)
			{
				int num = eelevelObject.findNearestSpotIndex(position);
				if (num != -1)
				{
					IIndexedCollection<BaseEntity> levelSpots = eelevelObject.getSpots();
					SpotReference spotReference = levelSpots.Get(num).GetComponentById<SpotReference>(SpotReference.TypeId);
					spotReference.Spot.setFrame(3);
				}
			}
		}

		/// <summary>
		/// Wraps past the last regular plus test level to level 1. Example: with 10 regular and 2
		/// test levels, level 12 goes to 1.
		/// </summary>
		public static void GoToNextLevel()
		{
			LevelObject levelObject = LevelObject.getLevelObject();
			if (levelObject == null)
			{
				return;
			}
			int num = levelObject.getLevelNum() + 1;
			if (num > GameSettings.LevelsNumber() + GameSettings.TestLevelsNumber())
			{
				num = 1;
			}
			CheatController.LoadTempLevel(num);
		}

		/// <summary>
		/// Wraps below 1 to the last level. Example: with the same counts, level 1 goes to 12.
		/// </summary>
		public static void GoToPreviousLevel()
		{
			LevelObject levelObject = LevelObject.getLevelObject();
			if (levelObject == null)
			{
				return;
			}
			int num = levelObject.getLevelNum() - 1;
			if (num < 1)
			{
				num = GameSettings.LevelsNumber() + GameSettings.TestLevelsNumber();
			}
			CheatController.LoadTempLevel(num);
		}

		/// <summary>
		/// Dot spots made by CreateSpotForDot, found by name.
		/// </summary>
		private readonly UnorderedList<Spot> spots;

		public LevelEditorWindow editorWindow;

		/// <summary>
		/// Layer that placed, pasted and filled entities go into.
		/// </summary>
		private int currentLayer;

		/// <summary>
		/// Indexed by layer; true means visible.
		/// </summary>
		private readonly UnorderedList<bool> visibleLayers;

		/// <summary>
		/// Indexed by layer; true means frozen.
		/// </summary>
		private readonly UnorderedList<bool> frozenLayers;

		/// <summary>
		/// The selection in the order it was made; Select and Deselect keep the selector and
		/// hotzone visuals in step with it.
		/// </summary>
		private readonly List<Entity> selectedEntities;

		/// <summary>
		/// (layer, index) pairs written by SaveSelection and consumed by RestoreSelection.
		/// </summary>
		private readonly List<KeyValuePair<int, int>> savedSelection = new List<KeyValuePair<int, int>>();

		private MeshAnimator cursorAnimator;

		/// <summary>
		/// Set from DotSelectedEvent; Delete acts on it, and ToggleEditor clears it.
		/// </summary>
		public Dot selectedDot;

		private static BaseObject clipboardHolder;

		/// <summary>
		/// When false, Ctrl+S shows an info window and SaveLevel returns early.
		/// </summary>
		public bool canSave;

		private bool modified;

		public static RubberBand rubberBand;

		private Job highlightJob;

		/// <summary>
		/// Set by Left Alt at drag start so a drag clones only once; OnDragMove then treats
		/// movement as cumulative.
		/// </summary>
		private bool cloneOnDrag;

		/// <summary>
		/// Cumulative movement already applied during a clone drag.
		/// </summary>
		private Vector3 lastDragMovement;

		/// <summary>
		/// True from OnDragBegin to OnDragEnd; SelectDotSpot does nothing while it is set.
		/// </summary>
		private bool dragging;

		/// <summary>
		/// Static, so a copied selection survives closing and reopening the editor.
		/// </summary>
		private static readonly UnorderedList<Entity> clipboard = new UnorderedList<Entity>(8);

		/// <summary>
		/// Level scale factor. ZoomOut keeps it at or above 0.05, ZoomIn has no upper bound, and
		/// PlaceEntity and OnDragMove divide by it.
		/// </summary>
		private static float zoom = 1f;

		private static readonly Str zoomOutShortcut = Str.create("camera.zoom.out");

		private static readonly Str zoomInShortcut = Str.create("camera.zoom.in");

		private static readonly Str resetPositionShortcut = Str.create("editor.original.level.position");

		/// <summary>
		/// When true, the gated shortcuts and the click, rubber-band and dot listeners do nothing.
		/// </summary>
		public static bool suspended = false;

		/// <summary>
		/// The array index is the layer: key 0 picks layer 0, key 9 picks layer 9.
		/// </summary>
		private static readonly KeyCode[] layerKeys = new KeyCode[]
		{
			KeyCode.Alpha0,
			KeyCode.Alpha1,
			KeyCode.Alpha2,
			KeyCode.Alpha3,
			KeyCode.Alpha4,
			KeyCode.Alpha5,
			KeyCode.Alpha6,
			KeyCode.Alpha7,
			KeyCode.Alpha8,
			KeyCode.Alpha9
		};

		/// <summary>
		/// Number of the next snapshot folder.
		/// </summary>
		private static int snapshotCounter = 0;

		/// <summary>
		/// Snapshot numbers in history order; the last one is the current state.
		/// </summary>
		private static List<int> undoSnapshots = new List<int>();

		/// <summary>
		/// Snapshots undone and available to redo, newest last.
		/// </summary>
		private static List<int> redoSnapshots = new List<int>();

		/// <summary>
		/// Shortcut condition: the editor is not suspended, the game is not started but is paused,
		/// and CheatController reports exactly one selected entity.
		/// </summary>
		private static bool CanEditSelection()
		{
			if (LevelEditor.suspended || Globals.IsStarted || !Globals.IsPaused())
			{
				return false;
			}
			BaseEntity entity = CheatController.GetKeyCheats().GetSingleSelected();
			return entity != null;
		}

		/// <summary>
		/// Resets the scale to 1 and the level position to x 0, y 0, keeping its z.
		/// </summary>
		private static void ResetZoom()
		{
			LevelEditor.zoom = 1f;
			LevelObject.getLevelObject().transform.localScale = new Vector3(LevelEditor.zoom, LevelEditor.zoom, 1f);
			LevelObject.getLevelObject().transform.localPosition = new Vector3(0f, 0f, LevelObject.getLevelObject().transform.localPosition.z);
		}

		private static bool CanResetZoom()
		{
			return Globals.IsPaused() && !LevelEditor.suspended;
		}

		/// <summary>
		/// Steps down by 0.05 and clamps at 0.05. Example: 0.08 drops to 0.03, then is raised to
		/// 0.05.
		/// </summary>
		private static void ZoomOut()
		{
			LevelEditor.zoom -= 0.05f;
			if (LevelEditor.zoom < 0.05f)
			{
				LevelEditor.zoom = 0.05f;
			}
			LevelObject.getLevelObject().transform.localScale = new Vector3(LevelEditor.zoom, LevelEditor.zoom, 1f);
		}

		private static bool CanZoomOut()
		{
			return Globals.IsPaused() && !LevelEditor.suspended;
		}

		private static void ZoomIn()
		{
			LevelEditor.zoom += 0.05f;
			LevelObject.getLevelObject().transform.localScale = new Vector3(LevelEditor.zoom, LevelEditor.zoom, 1f);
		}

		private static bool CanZoomIn()
		{
			return Globals.IsPaused() && !LevelEditor.suspended;
		}

		private static void RebuildGraph()
		{
			EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
			eelevelObject.buildGraph();
		}

		/// <summary>
		/// Runs as the job from ScheduleNearestSpotHighlight. Spot entities are skipped; otherwise
		/// it highlights the spot nearest the blocker dot, or nearest the pivot when there is no
		/// blocker dot.
		/// </summary>
		private void HighlightNearestSpotsForSelection()
		{
			if (this.selectedEntities.Count == 1)
			{
				if (this.selectedEntities[0].GetComponentById<SpotReference>(SpotReference.TypeId) != null)
				{
					return;
				}
				if (DotRegistry.FindFirstDot(this.selectedEntities[0], SystemStrings.str_blocker) != null)
				{
					this.HighlightNearestSpot(DotRegistry.GetDotPosition(this.selectedEntities[0], SystemStrings.str_blocker));
				}
				else
				{
					this.HighlightNearestSpot(DotRegistry.GetDotPosition(this.selectedEntities[0], SystemStrings.str_pivot));
				}
			}
		}

		/// <summary>
		/// Holds the editor reference and the listener handles for the callbacks wired up in the
		/// constructor.
		/// </summary>
		private sealed class ShortcutHandlers
		{
			public IListenerHolder levelLoadListener;

			public IListenerHolder mouseClickListener;

			public IListenerHolder rubberBandListener;

			public IListenerHolder dotSelectedListener;

			public LevelEditor owner;

			/// <summary>
			/// Clones the selection 0.1 units to the left; the clones become the selection and a
			/// snapshot is saved.
			/// </summary>
			public void NudgeLeft()
			{
				this.owner.CloneSelection(new Vector2(-0.1f, 0f), true, true);
			}

			public void NudgeRight()
			{
				this.owner.CloneSelection(new Vector2(0.1f, 0f), true, true);
			}

			public void NudgeUp()
			{
				this.owner.CloneSelection(new Vector2(0f, 0.1f), true, true);
			}

			public void NudgeDown()
			{
				this.owner.CloneSelection(new Vector2(0f, -0.1f), true, true);
			}

			/// <summary>
			/// Moves the single selected entity 0.1 units (0.01 × 10); the paired RefreshAfter
			/// callback takes the snapshot.
			/// </summary>
			public void MoveLeftFine()
			{
				this.owner.MoveEntity(CheatController.GetKeyCheats().GetSingleSelected(), true, -0.01f, 0f);
				this.owner.editorWindow.ShowPropertiesWindowIfOpen();
			}

			public void RefreshAfterMoveLeftFine()
			{
				this.owner.SaveTempLevelSnapshot(true);
			}

			public void MoveRightFine()
			{
				this.owner.MoveEntity(CheatController.GetKeyCheats().GetSingleSelected(), true, 0.01f, 0f);
				this.owner.editorWindow.ShowPropertiesWindowIfOpen();
			}

			public void RefreshAfterMoveRightFine()
			{
				this.owner.SaveTempLevelSnapshot(true);
			}

			public void MoveUpFine()
			{
				this.owner.MoveEntity(CheatController.GetKeyCheats().GetSingleSelected(), true, 0f, 0.01f);
				this.owner.editorWindow.ShowPropertiesWindowIfOpen();
			}

			public void RefreshAfterMoveUpFine()
			{
				this.owner.SaveTempLevelSnapshot(true);
			}

			public void MoveDownFine()
			{
				this.owner.MoveEntity(CheatController.GetKeyCheats().GetSingleSelected(), true, 0f, -0.01f);
				this.owner.editorWindow.ShowPropertiesWindowIfOpen();
			}

			public void RefreshAfterMoveDownFine()
			{
				this.owner.SaveTempLevelSnapshot(true);
			}

			/// <summary>
			/// Moves 0.01 units, with no Shift multiplier.
			/// </summary>
			public void MoveLeftCoarse()
			{
				this.owner.MoveEntity(CheatController.GetKeyCheats().GetSingleSelected(), false, -0.01f, 0f);
				this.owner.editorWindow.ShowPropertiesWindowIfOpen();
			}

			public void RefreshAfterMoveLeftCoarse()
			{
				this.owner.SaveTempLevelSnapshot(true);
			}

			public void MoveRightCoarse()
			{
				this.owner.MoveEntity(CheatController.GetKeyCheats().GetSingleSelected(), false, 0.01f, 0f);
				this.owner.editorWindow.ShowPropertiesWindowIfOpen();
			}

			public void RefreshAfterMoveRightCoarse()
			{
				this.owner.SaveTempLevelSnapshot(true);
			}

			public void MoveUpCoarse()
			{
				this.owner.MoveEntity(CheatController.GetKeyCheats().GetSingleSelected(), false, 0f, 0.01f);
				this.owner.editorWindow.ShowPropertiesWindowIfOpen();
			}

			public void RefreshAfterMoveUpCoarse()
			{
				this.owner.SaveTempLevelSnapshot(true);
			}

			public void MoveDownCoarse()
			{
				this.owner.MoveEntity(CheatController.GetKeyCheats().GetSingleSelected(), false, 0f, -0.01f);
				this.owner.editorWindow.ShowPropertiesWindowIfOpen();
			}

			public void RefreshAfterMoveDownCoarse()
			{
				this.owner.SaveTempLevelSnapshot(true);
			}

			/// <summary>
			/// Moves the single selected entity one layer lower and gives it that layer's frozen
			/// and hidden state; layer 0 is the bottom.
			/// </summary>
			public void MoveLayerDown()
			{
				BaseEntity entity = CheatController.GetKeyCheats().GetSingleSelected();
				int num = entity.GetComponentById<ResetCounter>(ResetCounter.TypeId).Value;
				if (num > 0)
				{
					EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
					eelevelObject.changeEntityLayer(num - 1, entity);
					this.owner.SetEntityFrozen(entity, this.owner.IsLayerFrozen(num - 1));
					this.owner.SetEntityHidden(entity, this.owner.IsLayerHidden(num - 1));
					this.owner.SaveTempLevelSnapshot(true);
					eelevelObject.updateZOrder();
				}
			}

			public void MoveLayerUp()
			{
				BaseEntity entity = CheatController.GetKeyCheats().GetSingleSelected();
				int num = entity.GetComponentById<ResetCounter>(ResetCounter.TypeId).Value;
				// The upper bound is LayersNumber() - 1.
				if (num < GameSettings.LayersNumber() - 1)
				{
					EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
					eelevelObject.changeEntityLayer(num + 1, entity);
					this.owner.SetEntityFrozen(entity, this.owner.IsLayerFrozen(num + 1));
					this.owner.SetEntityHidden(entity, this.owner.IsLayerHidden(num + 1));
					this.owner.SaveTempLevelSnapshot(true);
					eelevelObject.updateZOrder();
				}
			}

			/// <summary>
			/// Works only with the layers panel open. It swaps the current layer with the one below
			/// and makes the lower index current.
			/// </summary>
			public void SwapLayerDown()
			{
				if (this.owner.editorWindow.GetAdditionalWindowType() == ActionKind.Layers)
				{
					EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
					int num = this.owner.GetCurrentLayer();
					if (num > 0)
					{
						eelevelObject.swapLayers(num, num - 1);
						eelevelObject.updateZOrder();
						this.owner.SetCurrentLayer(num - 1, true);
						this.owner.SaveTempLevelSnapshot(true);
						eelevelObject.updateZOrder();
					}
				}
			}

			public void SwapLayerUp()
			{
				if (this.owner.editorWindow.GetAdditionalWindowType() == ActionKind.Layers)
				{
					EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
					int num = this.owner.GetCurrentLayer();
					if (num < GameSettings.LayersNumber() - 1)
					{
						eelevelObject.swapLayers(num, num + 1);
						eelevelObject.updateZOrder();
						this.owner.SetCurrentLayer(num + 1, true);
						this.owner.SaveTempLevelSnapshot(true);
						eelevelObject.updateZOrder();
					}
				}
			}

			/// <summary>
			/// Moves the single selected entity one step within its layer, saves a snapshot and
			/// recomputes the z order.
			/// </summary>
			public void MoveUpInLayer()
			{
				BaseEntity entity = CheatController.GetKeyCheats().GetSingleSelected();
				EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
				eelevelObject.moveEntityUpOnLayer(entity);
				this.owner.SaveTempLevelSnapshot(true);
				eelevelObject.updateZOrder();
			}

			public void MoveDownInLayer()
			{
				BaseEntity entity = CheatController.GetKeyCheats().GetSingleSelected();
				EELevelObject eelevelObject = (EELevelObject)LevelObject.getLevelObject();
				eelevelObject.moveEntityDownOnLayer(entity);
				this.owner.SaveTempLevelSnapshot(true);
				eelevelObject.updateZOrder();
			}

			/// <summary>
			/// A click on empty space, or with a button other than the left, clears the selection.
			/// Alt or Ctrl clicks are ignored here.
			/// </summary>
			public void HandleMouseClick(MouseClickEvent clickEvent)
			{
				if (!Globals.IsPaused() || LevelEditor.suspended)
				{
					return;
				}
				if (Globals.Windows.isAnyAltPressed() || Globals.Windows.isAnyControlPressed())
				{
					return;
				}
				if (Globals.Windows.isRaycastHitsEmpty() || !clickEvent.isLeftButtonClick)
				{
					this.owner.DeselectAll(true);
				}
			}

			/// <summary>
			/// One-shot: unlistens on the first level load, then creates the cursor sprite at 0.6
			/// alpha and z 600. It is shown when ShowTechnicalUI is on (default true).
			/// </summary>
			public void OnLevelLoadedCreateCursor(LevelLoadedEvent loadedEvent)
			{
				this.levelLoadListener.unlisten();
				this.owner.cursorAnimator = AnimatorRegistry.createFromResource(Str.create(GameSettings.DebugTechnicalUiSprite()), false, false);
				this.owner.cursorAnimator.RendererHolder.setAlpha(0.6f);
				this.owner.cursorAnimator.setSequence(0, false);
				this.owner.cursorAnimator.transform.localPosition = new Vector3(0f, 0f, 600f);
				this.owner.SetCursorActive(EditorConfig.GetBool("ShowTechnicalUI", true));
			}

			public void UnlistenMouseClick()
			{
				this.mouseClickListener.unlisten();
			}

			/// <summary>
			/// The bounds are tested against viewport points, which run from 0 to 1 across the
			/// screen. A zero-size band or a held Ctrl does nothing. Without Shift the band
			/// replaces the selection; with Shift it toggles each entity inside.
			/// </summary>
			public void HandleRubberBandSelection(RubberBandSelectionEvent selectionEvent)
			{
				if (!Globals.IsPaused() || LevelEditor.suspended)
				{
					return;
				}
				if ((selectionEvent.bounds.size.x == 0f && selectionEvent.bounds.size.y == 0f) || Globals.Windows.isAnyControlPressed())
				{
					return;
				}
				bool flag = Globals.Windows.isAnyShiftPressed();
				if (!flag)
				{
					this.owner.DeselectAll(true);
				}
				EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
				if (eelevelObject == null)
				{
					return;
				}
				// The count before the loop decides which refresh runs. Example: with Shift and 3
				// selected, a band over 2 of them and 1 other leaves 2 < 3, so
				// RefreshAfterDeselect runs. Equal counts refresh nothing.
				int num = this.owner.selectedEntities.Count;
				for (int i = 0; i < GameSettings.LayersNumber(); i++)
				{
					List<Entity> entities = eelevelObject.getEntities(i);
					for (int j = 0; j < entities.Count; j++)
					{
						Entity entity = entities[j];
						TransformController transform = entity.GetComponentById<TransformController>(TransformController.TypeId);
						if (selectionEvent.bounds.Contains(Globals.MainCamera().WorldToViewportPoint(transform.BaseObject.transform.position)))
						{
							if (flag)
							{
								if (this.owner.selectedEntities.Contains(entity))
								{
									this.owner.Deselect(entity, false);
								}
								else
								{
									this.owner.Select(entity, false, false);
								}
							}
							else if (!this.owner.selectedEntities.Contains(entity))
							{
								this.owner.Select(entity, false, false);
							}
						}
					}
				}
				if (num > this.owner.selectedEntities.Count)
				{
					this.owner.RefreshAfterDeselect();
					return;
				}
				if (num < this.owner.selectedEntities.Count)
				{
					this.owner.RefreshAfterSelect();
				}
			}

			public void UnlistenRubberBand()
			{
				this.rubberBandListener.unlisten();
			}

			public void HandleDotSelected(DotSelectedEvent selectedEvent)
			{
				if (!Globals.IsPaused() || LevelEditor.suspended)
				{
					return;
				}
				// Stores the dot and switches the side panel to properties so the dot can be
				// edited.
				this.owner.selectedDot = selectedEvent.dot;
				this.owner.editorWindow.SetAdditionalWindowType(ActionKind.Properties);
				this.owner.editorWindow.RevealAdditionalWindow();
			}

			public void UnlistenDotSelected()
			{
				this.dotSelectedListener.unlisten();
			}
		}

		private sealed class GraphBuildHandler
		{
			public EELevelObject levelObject;

			public void BuildGraph()
			{
				this.levelObject.buildGraph();
			}
		}

		/// <summary>
		/// One-shot handler for Undo's reload: unlistens, puts the level number back on the loaded
		/// level and reopens the editor.
		/// </summary>
		private sealed class LevelReloadHandler
		{
			public IListenerHolder reloadListener;

			public int levelNum;

			public LevelEditor owner;

			public void OnReloadLoaded(LevelLoadedEvent loadedEvent)
			{
				this.reloadListener.unlisten();
				loadedEvent.levelObject.setLevelNum(this.levelNum);
				this.owner.ToggleEditor();
			}
		}

		/// <summary>
		/// Same one-shot pattern for Redo's reload.
		/// </summary>
		private sealed class RedoLevelHandler
		{
			public IListenerHolder redoListener;

			public int levelNum;

			public LevelEditor owner;

			public void OnRedoLoaded(LevelLoadedEvent loadedEvent)
			{
				this.redoListener.unlisten();
				loadedEvent.levelObject.setLevelNum(this.levelNum);
				this.owner.ToggleEditor();
			}
		}

		/// <summary>
		/// Per-entity drag and click callbacks made by SetupEntityInteraction.
		/// </summary>
		private sealed class DragHandlers
		{
			public Entity entity;

			public LevelEditor owner;

			/// <summary>
			/// Shift toggles the entity in or out of the selection. A plain click selects it alone
			/// when its layer is selectable and, with AutoSelectLayer on (default true), makes its
			/// layer current.
			/// </summary>
			public void OnDragClick()
			{
				this.owner.editorWindow.HideObjectInfoPopup();
				if (this.owner.editorWindow != null)
				{
					if (Globals.Windows.isAnyShiftPressed())
					{
						if (this.owner.selectedEntities.IndexOf(this.entity) == -1)
						{
							this.owner.Select(this.entity, false, true);
							return;
						}
						this.owner.Deselect(this.entity, true);
						return;
					}
					else if (this.owner.IsSelectable(this.entity))
					{
						this.owner.DeselectAll(false);
						this.owner.Select(this.entity, false, true);
						if (EditorConfig.GetBool("AutoSelectLayer", true))
						{
							this.owner.SetCurrentLayer(this.entity.GetComponentById<ResetCounter>(ResetCounter.TypeId).Value, true);
						}
					}
				}
			}

			/// <summary>
			/// Makes sure the dragged entity is selected, and optionally clones the selection when
			/// Left Alt is held. It also turns off the hover colliders of every unselected entity
			/// for the rest of the drag.
			/// </summary>
			public void OnDragBegin()
			{
				this.owner.editorWindow.HideObjectInfoPopup();
				if (this.owner.selectedEntities.IndexOf(this.entity) == -1)
				{
					if (Globals.Windows.isAnyShiftPressed())
					{
						this.owner.Select(this.entity, false, true);
					}
					else
					{
						this.owner.SelectSingle(this.entity);
					}
				}
				this.owner.dragging = true;
				// CloneSelection leaves the originals in place and selects the clones, so the drag
				// moves the copies.
				if (Globals.Windows.isKeyPressed(KeyCode.LeftAlt) && !this.owner.cloneOnDrag)
				{
					this.owner.CloneSelection(default(Vector2), true, true);
					this.owner.lastDragMovement = Vector3.zero;
					this.owner.cloneOnDrag = true;
				}
				EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
				if (eelevelObject != null)
				{
					for (int i = 0; i < GameSettings.LayersNumber(); i++)
					{
						List<Entity> entities = eelevelObject.getEntities(i);
						for (int j = 0; j < entities.Count; j++)
						{
							Entity other = entities[j];
							if (!this.owner.selectedEntities.Contains(other))
							{
								SpotHelper.SetHoverColliderEnabled(other, false);
							}
						}
					}
				}
			}

			/// <summary>
			/// During a clone drag the movement is cumulative, so the part already applied is
			/// subtracted: 0.2 then 0.5 moves by 0.2, then 0.3. Dividing by zoom makes it
			/// level-local, so at zoom 0.5 a movement of 1 becomes 2.
			/// </summary>
			public void OnDragMove(Vector3 movement)
			{
				this.owner.editorWindow.HideObjectInfoPopup();
				if (this.owner.cloneOnDrag)
				{
					Vector3 vector = movement;
					movement -= this.owner.lastDragMovement;
					this.owner.lastDragMovement = vector;
				}
				for (int i = 0; i < this.owner.selectedEntities.Count; i++)
				{
					BaseEntity selected = this.owner.selectedEntities[i];
					TransformController transform = selected.GetComponentById<TransformController>(TransformController.TypeId);
					transform.PositionX += movement.x / LevelEditor.zoom;
					transform.PositionY += movement.y / LevelEditor.zoom;
					this.owner.editorWindow.ShowPropertiesWindowIfOpen();
				}
				this.owner.ScheduleNearestSpotHighlight();
			}

			/// <summary>
			/// Turns hover colliders back on only for visible, unfrozen layers, so frozen or hidden
			/// entities stay unclickable. It then rebuilds the graph and saves a snapshot.
			/// </summary>
			public void OnDragEnd()
			{
				this.owner.dragging = false;
				this.owner.editorWindow.HideObjectInfoPopup();
				EELevelObject eelevelObject = LevelObject.getLevelObject() as EELevelObject;
				if (eelevelObject != null)
				{
					for (int i = 0; i < GameSettings.LayersNumber(); i++)
					{
						if (this.owner.IsLayerHidden(i) && !this.owner.IsLayerFrozen(i))
						{
							List<Entity> entities = eelevelObject.getEntities(i);
							for (int j = 0; j < entities.Count; j++)
							{
								BaseEntity other = entities[j];
								SpotHelper.SetHoverColliderEnabled(other, true);
							}
						}
					}
				}
				this.owner.cloneOnDrag = false;
				eelevelObject.buildGraph();
				this.owner.SaveTempLevelSnapshot(true);
			}

			public void OnDragSelectEntity()
			{
				this.owner.editorWindow.ShowObjectInfoPopup(this.entity);
			}

			public void OnDragHover()
			{
				this.owner.editorWindow.HideObjectInfoPopup();
			}
		}

		private sealed class BuildGraphJobHandler
		{
			public EELevelObject levelObject;

			public void BuildGraph()
			{
				this.levelObject.buildGraph();
			}
		}

		/// <summary>
		/// One-shot handler that reopens the editor after ReplayLevel's load.
		/// </summary>
		private sealed class ReplayLevelHandler
		{
			public IListenerHolder replayListener;

			public LevelEditor owner;

			public void OnReplayLoaded(LevelLoadedEvent loadedEvent)
			{
				this.replayListener.unlisten();
				this.owner.ToggleEditor();
			}
		}

		/// <summary>
		/// One-shot handler that reopens the editor after ReloadTempLevel's load.
		/// </summary>
		private sealed class TempLevelLoadHandler
		{
			public IListenerHolder tempLoadListener;

			public LevelEditor owner;

			public void OnTempLevelLoaded(LevelLoadedEvent loadedEvent)
			{
				this.tempLoadListener.unlisten();
				this.owner.ToggleEditor();
			}
		}

		/// <summary>
		/// State for the drag and click callbacks of one dot spot.
		/// </summary>
		private sealed class DotSpotHandler
		{
			public Dot dot;

			public Spot spot;

			public BaseEntity entity;

			public ISpotLocator dotHandler;

			public LevelEditor owner;

			/// <summary>
			/// Moves the spot by the drag delta unless the dot is locked. It turns off the owner
			/// entity's hover collider so the entity does not take the drag, and highlights the
			/// nearest level spot through the ISpotLocator.
			/// </summary>
			public void OnDotDragged(Vector3 movement)
			{
				if (!LevelEditor.IsDotMovingLocked(this.dot))
				{
					Vector3 vector = this.spot.transform.position + movement;
					this.spot.transform.position = vector;
				}
				SpotHelper.SetHoverColliderEnabled(this.entity, false);
				if (this.dotHandler != null)
				{
					this.dotHandler.HighlightNearestSpot(this.spot.transform.position);
				}
			}

			public void OnDotClicked()
			{
				this.owner.SelectDotSpot(this.dot);
			}
		}

		/// <summary>
		/// Keeps a selector preview scaled to its entity, using group scale times transform scale
		/// per axis. The small selector also takes GameSettings factors. Example: group X 2 and
		/// transform X 0.5 give X 1.
		/// </summary>
		private sealed class SelectorScaleHandler
		{
			public GroupMembership sizeComponent;

			public TransformController transformComponent;

			public MeshAnimator animator;

			public bool isSmallSelector;

			public void UpdateSelectorScale()
			{
				float num = this.sizeComponent.GetScaleX() * this.transformComponent.GetScaleX();
				float num2 = this.sizeComponent.GetScaleY() * this.transformComponent.GetScaleY();
				if (this.animator != null)
				{
					if (this.isSmallSelector)
					{
						this.animator.transform.localScale = new Vector3(num * GameSettings.SmallSelectorScaleX(), num2 * GameSettings.SmallSelectorScaleY(), 1f);
						return;
					}
					this.animator.transform.localScale = new Vector3(num, num2, 1f);
				}
			}
		}

		/// <summary>
		/// Destroys the spawn preview entity when its spot is destroyed.
		/// </summary>
		private sealed class RemoveEntityHandler
		{
			public BaseEntity clonedEntity;

			public void OnRemoveRequested()
			{
				Globals.Text.DestroyEntity(this.clonedEntity);
			}
		}

		/// <summary>
		/// Drop callback for dot spots: turns the entity's hover collider back on. Unless the dot
		/// is locked, it copies the spot's local x and y into the dot, keeping the dot's z, then
		/// fires DotMovedEvent and refreshes the frame.
		/// </summary>
		private sealed class DotMoveHandler
		{
			public BaseEntity entity;

			public Dot dot;

			public Spot spot;

			public LevelEditor owner;

			public void OnDotMoved()
			{
				SpotHelper.SetHoverColliderEnabled(this.entity, true);
				if (!LevelEditor.IsDotMovingLocked(this.dot))
				{
					float x = this.spot.transform.localPosition.x;
					float y = this.spot.transform.localPosition.y;
					this.dot.myPosition = new Vector3(x, y, this.dot.myPosition.z);
					Globals.Events.fireEvent<DotMovedEvent>(new DotMovedEvent(this.dot));
					this.spot.setFrame(this.owner.GetDotFrame(this.dot));
				}
			}
		}
	}
}
