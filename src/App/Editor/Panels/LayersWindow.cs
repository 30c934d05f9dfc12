/*
 * Runs the editor's layer panel. On creation it wires a close button, an auto-select setting, and
 * freeze, hide and current-layer checkboxes for each layer to the key-cheats controller. Their
 * starting state comes from EditorConfig and from the controller's loaded frozen and hidden
 * layers. Per-layer changes go through setFreezeCheck or setHideCheck, which update the box and
 * the controller and store a per-level key without saving; each listener then saves the config
 * once. Reset ticks the checkbox of the controller's current layer.
 */
using UnityEngine;
using ni.game.based;
using ni.game.based.ui;
using App.Collections;
using EditorFactories;

namespace App.Editor.Panels
{
	public class LayersWindow : ToolbarWindow
	{
		private NIButton closeButton;

		private NICheckbox autoSelectLayerCheckbox;

		/// <summary>
		/// The three arrays are sized once from GameSettings.LayersNumber() when the window object
		/// is built, and every per-layer loop relies on that same count.
		/// </summary>
		private NICheckbox[] freezeChecks = new NICheckbox[GameSettings.LayersNumber()];

		private NICheckbox[] hideChecks = new NICheckbox[GameSettings.LayersNumber()];

		private NICheckbox[] chosenChecks = new NICheckbox[GameSettings.LayersNumber()];

		public LayersWindow()
		{
		}

		protected override void onCreated()
		{
			base.onCreated();
			closeButton = getChildByName<NIButton>("CloseButton");
			if (closeButton != null)
			{
				closeButton.addListener((NIButtonBase.onButtonPressed)delegate(NIButtonBase button)
				{
					if (button.BUTTON_ACTION == "CLOSE_WINDOW")
					{
						destroy();
					}
				});
			}
			autoSelectLayerCheckbox = getChildByName<NICheckbox>("AutoSelectLayerCheckbox");
			if (autoSelectLayerCheckbox != null)
			{
				autoSelectLayerCheckbox.setChecked(EditorConfig.GetBool("AutoSelectLayer", true));
				autoSelectLayerCheckbox.addListener(delegate
				{
					EditorConfig.SetBool("AutoSelectLayer", autoSelectLayerCheckbox.isChecked());
				});
			}
			// Stays empty when no level object exists, and then the chosen layer is not restored
			// and setFreezeCheck and setHideCheck skip their per-level keys.
			string levelName = string.Empty;
			LevelObject levelObject = LevelObject.getLevelObject();
			if (levelObject != null)
			{
				levelName = levelObject.getLevelNum().ToString();
			}
			if (!string.IsNullOrEmpty(levelName))
			{
				// Restores this level's chosen layer, for example from key "Level3_ChosenLayer"
				// for level 3; GetInt yields 0 when the key is missing, so layer 0 is chosen by
				// default.
				CheatController.GetKeyCheats().SetCurrentLayer(EditorConfig.GetInt("Level" + levelName + "_ChosenLayer"), false);
			}
			CheatController.GetKeyCheats().LoadFrozenLayers();
			CheatController.GetKeyCheats().LoadHiddenLayers();
			for (int i = 0; i < GameSettings.LayersNumber(); i++)
			{
				freezeChecks[i] = getChildByName<NICheckbox>("layer" + i + "FreezeCheck");
				hideChecks[i] = getChildByName<NICheckbox>("layer" + i + "HideCheck");
				// Copies the loop counter so each listener captures its own layer number; a
				// for-loop variable is shared across iterations, so capturing i would make every
				// listener see the final value.
				int index = i;
				freezeChecks[i].setChecked(CheatController.GetKeyCheats().IsLayerFrozen(i));
				freezeChecks[i].addListener(delegate
				{
					bool flag = freezeChecks[index].isChecked();
					setFreezeCheck(index, flag, levelName);
					EditorConfig.Save();
				});
				// A ticked hide box means the layer is shown, so it starts as the negation of
				// IsLayerHidden.
				hideChecks[i].setChecked(!CheatController.GetKeyCheats().IsLayerHidden(i));
				hideChecks[i].addListener(delegate
				{
					bool flag2 = hideChecks[index].isChecked();
					setHideCheck(index, flag2, levelName);
					EditorConfig.Save();
				});
				chosenChecks[i] = getChildByName<NICheckbox>("currentLayerCheckbox" + i);
				if (chosenChecks[i] != null)
				{
					chosenChecks[i].addListener(delegate
					{
						// Makes this layer current and stores it under the level's key; SetInt
						// saves immediately through its default autoSave.
						CheatController.GetKeyCheats().SetCurrentLayer(index, true);
						EditorConfig.SetInt("Level" + levelName + "_ChosenLayer", index);
					});
				}
			}
			// Applies the freeze-all box's state to every layer. The setters do not save, so the
			// config file is written once after the loop.
			NICheckbox childByName = getChildByName<NICheckbox>("FreezeAllCheck");
			childByName.addListener(delegate
			{
				for (int num = 0; num < freezeChecks.Length; num++)
				{
					bool flag3 = childByName.isChecked();
					setFreezeCheck(num, flag3, levelName);
				}
				EditorConfig.Save();
			});
			NICheckbox childByName2 = getChildByName<NICheckbox>("HideAllCheck");
			childByName2.addListener(delegate
			{
				for (int num2 = 0; num2 < hideChecks.Length; num2++)
				{
					bool flag4 = childByName2.isChecked();
					setHideCheck(num2, flag4, levelName);
				}
				EditorConfig.Save();
			});
		}

		public override void Reset()
		{
			for (int i = 0; i < GameSettings.LayersNumber(); i++)
			{
				if (chosenChecks[i] != null)
				{
					// Only the box whose index equals the controller's current layer is ticked;
					// every other existing box is unticked.
					chosenChecks[i].setChecked(i == CheatController.GetKeyCheats().GetCurrentLayer());
				}
			}
		}

		/// <summary>
		/// bisChecked means visible, so the controller is told the layer is hidden exactly when the
		/// box is unticked. Making a layer visible clears its selection. The key is stored with
		/// autoSave off, so the caller must call EditorConfig.Save.
		/// </summary>
		private void setHideCheck(int index, bool bisChecked, string levelName)
		{
			hideChecks[index].setChecked(bisChecked);
			CheatController.GetKeyCheats().SetLayerHidden(index, !bisChecked);
			if (bisChecked)
			{
				CheatController.GetKeyCheats().ClearLayerSelection(index, true);
			}
			if (!string.IsNullOrEmpty(levelName))
			{
				EditorConfig.SetBool("Level" + levelName + "_HideLayer" + index, bisChecked, false);
			}
		}

		/// <summary>
		/// Freezing a layer also clears its selection. The per-level key is stored without saving,
		/// which leaves the write to the caller.
		/// </summary>
		private void setFreezeCheck(int index, bool bisChecked, string levelName)
		{
			freezeChecks[index].setChecked(bisChecked);
			CheatController.GetKeyCheats().SetLayerFrozen(index, bisChecked);
			if (bisChecked)
			{
				CheatController.GetKeyCheats().ClearLayerSelection(index, true);
			}
			if (!string.IsNullOrEmpty(levelName))
			{
				EditorConfig.SetBool("Level" + levelName + "_FreezeLayer" + index, bisChecked, false);
			}
		}
	}
}
