/*
 * Main menu offers exit with confirmation, a debug map button hidden outside debug mode, and three
 * gameplay-mode buttons that show a description tooltip on hover. Without internet, all buttons
 * start disabled. An IntPayloadEvent later shows the player greeting and enables them. The tooltip
 * is static: it is created by the first window, shared by later ones, and hidden on create and on
 * destroy. Picking a mode sets it globally and locks every mode button.
 */
using System.Collections.Generic;
using ni.ui;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using ni.game.based.text;
using ni.core;
using UnityEngine;
using ni.events;
using ni.game.gameresources.events;
using App.Collections;
using App.Math;
using AppGlobals;
using HsvColorPicker.Components;

namespace hermes.ui {
	public class MainMenuWindowFabric : BaseObjectFabric<MainMenuWindow> {
		public MainMenuWindowFabric () : base(false, true) {
		}
	}

	public class MainMenuWindow : UIWindowBase {
		public static readonly Str str_DataWindows_LobbyInfoPopup = Str.create("Data/Windows/LobbyInfoPopup");
		private static Str hello_player = Str.create("%hello_player%");

		private NIButtonMesh myExitButton;
		private NIButtonMesh myDebugMapButton;
		private TextObjectTMP myUserName;
		/// <summary>
		/// Static, so it outlives a window and is reused by the next one.
		/// </summary>
		private static LobbyInfoPopup myGameplayModesTooltip;
		/// <summary>
		/// Kept parallel with the button list: index i of each belongs to the same button, which
		/// lockAllPlayModeButtons relies on.
		/// </summary>
		private List<VoidCallback> myHoverEnterDelegateList = new List<VoidCallback>();
		private List<NIButtonMesh> myPlayModeButtonList = new List<NIButtonMesh>();

		public MainMenuWindow () {
		}

		protected override void onCreated () {
			base.onCreated();
			
			if (!Globals.Tracker.isInternetReachable()) {
				setAllButtonsEnabled(false);
			}
			
			Globals.Events.fireEvent(new ActionEvent("mainMenuWindowCreated"));
			
			// The handler uses myUserName, which is assigned later in onCreated.
			this.listenEvents<IntPayloadEvent>((IntPayloadEvent evt) => {
				setUserName(Globals.Tracker.GetCurrentPlayerName());
				myUserName.setActive(true);
				setAllButtonsEnabled(true);
			});
			
			myExitButton = getChildByName<NIButtonMesh>("ExitButton");
			if (myExitButton != null) {
				myExitButton.addListener((NIButtonBaseMesh btn) => {
					var confirmWindow = Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System);
					confirmWindow.setFirstText("%EXIT_GAME?%");
					confirmWindow.setActionButtonText("%YES_BTN%");
					confirmWindow.setCancelButtonText("%NO_BTN%");
					confirmWindow.setActionDelegate(() => {
						BaseBootManager.quit();
					});
				});
			}
			
			myDebugMapButton = this.getChildByName<NIButtonMesh>("DebugMapButton");
			if (!GameSettings.DebugMode() && myDebugMapButton != null) {
				myDebugMapButton.setActive(false);
			}
			
			myUserName = getChildByName<TextObjectTMP>("UserName");
			myUserName.setActive(false);
			
			initPlayModeButton("NewbieModeButton", "%newbie_mode_desc%", HermesStrings.str_newbie);
			initPlayModeButton("ExpertModeButton", "%expert_mode_desc%", HermesStrings.str_expert);
			initPlayModeButton("RelaxModeButton", "%relax_mode_desc%", HermesStrings.str_relax);
			if (myGameplayModesTooltip == null) {
				myGameplayModesTooltip = BaseObject.createObject<LobbyInfoPopup>();
				myGameplayModesTooltip.initialize(AppConfig.MapInfoPopupShowTimeout(), AppConfig.MapInfoPopupHideTimeout(), 0.25f);
				Globals.RegisterObject(myGameplayModesTooltip);
			}
			myGameplayModesTooltip.hidePopup(true, -1);
			
			addDestroyHandler(new HookHandler(() => {
				myGameplayModesTooltip.hidePopup(true, -1);
			}));
		}
		
		private void setAllButtonsEnabled (bool isEnabled) {
			this.forEachChildren<NIButtonMesh>((BaseObject child) => {
				var button = (NIButtonMesh) child;
				button.setEnabled(isEnabled);
				return true;
			}, true);
		}
		
		/// <summary>
		/// A missing button is skipped entirely, so both lists stay aligned.
		/// </summary>
		private void initPlayModeButton (string buttonName, string buttonText, Str gameplayMode) {
			var button = this.getChildByName<NIButtonMesh>(buttonName);
			if (button != null) {
				button.addListener((NIButtonBaseMesh btn) => {
					Globals.SetGameplayMode(gameplayMode);
					lockAllPlayModeButtons();
				});
				// Hides the tooltip at once, swaps its text, then shows it at a fixed x and y at
				// the button's depth.
				VoidCallback hoverDelegate = () => {
					myGameplayModesTooltip.hidePopup(true, -1);
					myGameplayModesTooltip.setTexts(buttonText);
					myGameplayModesTooltip.showPopup(new Vector3(4.5f, -1.05f, button._sys_transform.position.z), 100);
				};
				button.addOnHoverEnterDelegate(hoverDelegate);
				myHoverEnterDelegateList.Add(hoverDelegate);
				button.addOnHoverLeaveDelegate(() => {
					myGameplayModesTooltip.hidePopup(false, -1);
				});
				myPlayModeButtonList.Add(button);
			}
		}
		
		/// <summary>
		/// Removes each hover delegate and disables the button, so after a choice there is no
		/// tooltip and no second pick.
		/// </summary>
		private void lockAllPlayModeButtons () {
			for (var i = 0; i < myPlayModeButtonList.Count; i++) {
				myPlayModeButtonList[i].removeOnHoverEnterDelegate(myHoverEnterDelegateList[i]);
				myPlayModeButtonList[i].setEnabled(false);
			}
		}

		public void setUserName (string name) {
			// The name follows a white colour tag inside the localized greeting.
			this.myUserName.setTextAsIs(string.Format(Globals.Platform.LocalizeKey(hello_player), "<color=#FFFFFF>" + name));
		}

		/// <summary>
		/// Left empty, so this window does not reposition a logo.
		/// </summary>
		protected override void setLogoPosition () {}
	}
}
