/*
 * Shows the saved player profiles as rows in a slide area and lets the user pick one to switch to,
 * delete one, or create a new one. onCreated wires the three window buttons, subscribes to
 * IntPayloadChangedEvent and calls setup, which rebuilds every row from Globals.Tracker. The
 * delete and create dialogs call setup again when they close, and onWindowOnTopEvent rebuilds only
 * if the logged player changed meanwhile. The logged player is placed in the first row, so layout
 * item ids and player indices are converted through the two mapping helpers. mySelectedPlayerIndex
 * is shared: row buttons change it, and the Select and Delete buttons act on it.
 */
using UnityEngine;

using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.core;
using ni.utils.str;
using ni.game.based.text;

using App.Collections;
using App.Math;
using AppGlobals;
using HsvColorPicker.Components;

namespace ni.ui
{
	public class ChangePlayerWindow : UIWindowBase
	{
		/// <summary>
		/// Logged player index seen by the last setup; onWindowOnTopEvent compares it with the
		/// tracker to detect a switch made elsewhere.
		/// </summary>
		protected int myLoggedPlayerIndex;

		/// <summary>
		/// Looked up in onCreated and used by setup without a null check, so the window needs a
		/// child named by mySlideAreaName.
		/// </summary>
		protected NISlideArea mySlider = null;

		protected string mySlideAreaName;
		protected string mySelectPlayerButtonName;
		protected string myDeletePlayerButtonName;
		protected string myCreatePlayerButtonName;

		//	index of selected player
		protected int mySelectedPlayerIndex = -1;

		protected Str myDeletePlayerWindowPath;
		protected Str myСreatePlayerWindowPath1;
		protected Str myInfoWindowPath;
		protected Str myProfileActiveButtonName;
		protected Str myProfileNotActiveButtonName;
		protected Str myProfileActiveFontStyleName;
		protected Str myProfileNotActiveFontStyleName;
		protected string myPlayerNameItemTemplatePath;
		protected float myPlayerNameItemGap;

		/// <summary>
		/// A subclass override can replace these names and paths; onCreated calls it before any
		/// child lookup reads them.
		/// </summary>
		protected virtual void setConstants()
		{
			mySlideAreaName = "NISlideArea";
			mySelectPlayerButtonName = "SelectPlayerButton";
			myDeletePlayerButtonName = "DeletePlayerButton";
			myCreatePlayerButtonName = "CreatePlayerButton";
			myDeletePlayerWindowPath = Str.create(GameSettings.DeletePlayerWindowPath());
			myСreatePlayerWindowPath1 = Str.create(GameSettings.CreatePlayerWindowSecondPath());
			myInfoWindowPath = Str.create(GameSettings.InfoWindowPath());
			myProfileActiveButtonName = Str.create("btnprofileactive");
			myProfileNotActiveButtonName = Str.create("btnprofilenoactive");
			myProfileActiveFontStyleName = Str.create("BrushtypeSemiboldNormalYellow38_OutlineDarkBlue");
			myProfileNotActiveFontStyleName = Str.create("BrushtypeSemiboldNormalBlue38_OutlineDarkBlue");
			myPlayerNameItemTemplatePath = "Data/Windows/PlayerNameItem";
			// Row gap, passed as the last argument of grid.setParameters in setup.
			myPlayerNameItemGap = 0.05F;
		}

		protected override void onCreated()
		{
			setConstants();
			base.onCreated();

			mySlider = getChildByName<NISlideArea>(mySlideAreaName);

			NIButtonMesh selectPlayerButton = getChildByName<NIButtonMesh>(mySelectPlayerButtonName);
			if(selectPlayerButton != null)
			{
				selectPlayerButton.addListener((btn) => {
					// Does nothing while no row is selected, that is while the index is -1.
					if(mySelectedPlayerIndex >= 0)
					{
						// The window destroys itself right after asking the boot manager to switch
						// to the selected player.
						BaseBootManager.tryToChangePlayer(mySelectedPlayerIndex, null);
						
						destroy();
					}
				});
			}
			
			NIButtonMesh deletePlayerButton = getChildByName<NIButtonMesh>(myDeletePlayerButtonName);
			if(deletePlayerButton != null)
			{
				deletePlayerButton.addListener((btn) => {
					if(mySelectedPlayerIndex >= 0)
					{
						// Deleting is refused while only one profile exists; an info window
						// explains this instead.
						if(Globals.Tracker.GetPlayerCount() > 1)
						{
							DeletePlayerWindow deleteWindow = Globals.Windows.openWindow<DeletePlayerWindow>(myDeletePlayerWindowPath, WindowType.System, default(Vector3), null);
							// Rebuilds the rows after the delete dialog closes, so the list
							// matches the tracker again.
							deleteWindow.setClosedDelegate(() => {
								setup();
							});

							deleteWindow.setPlayerIndex(mySelectedPlayerIndex);
						}
						else
						{
							InfoWindow infoWindow = Globals.Windows.openWindow<InfoWindow>(myInfoWindowPath, WindowType.System, default(Vector3), null);
							infoWindow.setInfoText("%UNABLE_TO_DELETE_SINGLE_PROFILE%");
						}
					}
				});
			}

			NIButtonMesh createPlayerButton = getChildByName<NIButtonMesh>(myCreatePlayerButtonName);
			if(createPlayerButton != null)
			{
				createPlayerButton.addListener((btn) => {
					// Creation is blocked once the profile count reaches
					// GameSettings.MaxPlayerProfilesNumber().
					if(Globals.Tracker.GetPlayerCount() >= GameSettings.MaxPlayerProfilesNumber())
					{
						InfoWindow infoWindow = Globals.Windows.openWindow<InfoWindow>(myInfoWindowPath, WindowType.System, default(Vector3), null);
						infoWindow.setInfoText("%REACHED_MAXIMUM_PLAYERS_NUMBER%");
					}
					else
					{
						CreatePlayerWindow createWindow = Globals.Windows.openWindow<CreatePlayerWindow>(myСreatePlayerWindowPath1, WindowType.System, default(Vector3), null);
						createWindow.setClosedDelegate(() => {
							setup();
						});
					}
				});
			}

			// Any IntPayloadChangedEvent rebuilds the rows from scratch.
			listenEvents<IntPayloadChangedEvent>((IntPayloadChangedEvent evt) => {
				setup();
			}, false);

			setup();
		}

		public override void onWindowOnTopEvent()
		{
			if(myLoggedPlayerIndex != Globals.Tracker.getLoggedPlayerIndex())
			{
				setup();
			}
		}

		/// <summary>
		/// Resets the selection to the logged player, empties the slider, configures the grid and
		/// has it build one item per profile through the delegate below. Each row's click handler
		/// captures its own playerIndex.
		/// </summary>
		private void setup()
		{
			myLoggedPlayerIndex = Globals.Tracker.getLoggedPlayerIndex();
			mySelectedPlayerIndex = Globals.Tracker.getLoggedPlayerIndex();

			mySlider.resetContent();

			IGridLayout grid = mySlider.getContentContainer();
			grid.setGridItemTemplate(myPlayerNameItemTemplatePath);
			grid.setParameters(1, 0, 0.1F, myPlayerNameItemGap);

			grid.setup((uint)Globals.Tracker.GetPlayerCount(), delegate(int id, IWindowControl control)
			{
				BaseObject playerLayoutItem = control as BaseObject;
				// Layout id 0 is always the logged player, so ids must be mapped rather than used
				// as player indices.
				int playerIndex = getPlayerIndexByLayoutItemId(id);

				playerLayoutItem.setTextAsIs("PlayerName", Globals.Tracker.GetPlayerName(playerIndex));

				NIButtonMesh selectPlayerButton = playerLayoutItem.getChildByName<NIButtonMesh>("PlayerButton");
				TextObjectTMP playerTextName = playerLayoutItem.getChildByName<TextObjectTMP>("PlayerName");

				// Two row kinds: a mesh button row shows selection by mesh and font style,
				// otherwise a sprite button row uses CP_btn_0 for the selected player and CP_btn_1
				// for the rest.
				if(selectPlayerButton != null)
				{
					selectPlayerButton.setMesh(playerIndex == mySelectedPlayerIndex ?
						myProfileActiveButtonName : myProfileNotActiveButtonName);
					playerTextName.setFontStyle(playerIndex == mySelectedPlayerIndex ?
						myProfileActiveFontStyleName : myProfileNotActiveFontStyleName);
					// Clears listeners first so the row ends up with only the handler for the
					// player it now shows.
					selectPlayerButton.removeAllListeners();

					selectPlayerButton.addListener((btn) => {
						// Finds the currently highlighted row by mapping the selected player index
						// back to a layout id; when no visible view is returned, only the clicked
						// row gets highlighted.
						BaseObject oldSelectedPlayerLayoutItem = mySlider.getContentContainer().
							getVisibleItemView(getLayoutItemIdByPlayerIndex(mySelectedPlayerIndex)) as BaseObject;

						if(oldSelectedPlayerLayoutItem != null)
						{
							NIButtonMesh oldSelectPlayerButton = oldSelectedPlayerLayoutItem.
								getChildByName<NIButtonMesh>("PlayerButton");

							if(oldSelectPlayerButton != null)
								oldSelectPlayerButton.setMesh(myProfileNotActiveButtonName);

							TextObjectTMP oldSelectedPlayerTextName = oldSelectedPlayerLayoutItem.
								getChildByName<TextObjectTMP>("PlayerName");
							if(oldSelectedPlayerTextName != null)
								oldSelectedPlayerTextName.setFontStyle(myProfileNotActiveFontStyleName);

							// Matches the SlideArea layer that every row gets at the end of the
							// setup delegate.
							TransformUtils.SetLayer(oldSelectedPlayerLayoutItem.transform,
								LayerMask.NameToLayer("SlideArea"));
						}

						btn.setMesh(myProfileActiveButtonName);
						TransformUtils.SetLayer(btn.transform, LayerMask.NameToLayer("SlideArea"));

						playerTextName.setFontStyle(myProfileActiveFontStyleName);

						// Later Select and Delete clicks act on this index.
						mySelectedPlayerIndex = playerIndex;
					});
				}
				else
				{
					NIButton selectPlayerNIButton = playerLayoutItem.getChildByName<NIButton>("PlayerButton");
					if(selectPlayerNIButton != null)
					{
						selectPlayerNIButton.setSprites("Textures/ui/buttons/CP_btn_" +
							(playerIndex == mySelectedPlayerIndex ? "0" : "1"));
						selectPlayerNIButton.removeAllListeners();

						selectPlayerNIButton.addListener((btn) => {
							BaseObject oldSelectedPlayerLayoutItem = mySlider.getContentContainer().
								getVisibleItemView(getLayoutItemIdByPlayerIndex(mySelectedPlayerIndex)) as BaseObject;
								
							if(oldSelectedPlayerLayoutItem != null)
							{
								NIButton oldSelectPlayerNIButton = oldSelectedPlayerLayoutItem.
									getChildByName<NIButton>("PlayerButton");

								if(oldSelectPlayerNIButton != null)
									oldSelectPlayerNIButton.setSprites("Textures/ui/buttons/CP_btn_1");
							}

							(btn as NIButton).setSprites("Textures/ui/buttons/CP_btn_0");
								
							mySelectedPlayerIndex = playerIndex;
						});
					}
				}

				// Puts the whole row, children included, on the SlideArea layer.
				TransformUtils.SetLayer(playerLayoutItem.transform,
					LayerMask.NameToLayer("SlideArea"));
			});
		}

		/// <summary>
		/// Converts a row id to a player index: id 0 is the logged player and the others skip over
		/// it. With logged index 2 and four players, ids 0, 1, 2, 3 give players 2, 0, 1, 3.
		/// </summary>
		private int getPlayerIndexByLayoutItemId(int id)
		{
			if(id == 0)
				return Globals.Tracker.getLoggedPlayerIndex();
			else if (id > Globals.Tracker.getLoggedPlayerIndex())
				return id;
			else
				return id - 1;
		}

		/// <summary>
		/// Inverse of getPlayerIndexByLayoutItemId: with logged index 2, players 0, 1, 2, 3 map to
		/// ids 1, 2, 0, 3.
		/// </summary>
		private int getLayoutItemIdByPlayerIndex(int playerIndex)
		{
			if(playerIndex == Globals.Tracker.getLoggedPlayerIndex())
				return 0;
			else if (playerIndex > Globals.Tracker.getLoggedPlayerIndex())
				return playerIndex;
			else
				return playerIndex + 1;
		}
	}
}
