using System;
using System.Linq;
using AppGlobals;
using EditorFactories;
using ni.game.based;
using ni.game.based.ui;
using ni.game.gameresources.events;
using UnityEngine;
using Xunit;
[Collection("Game")]
public class ProbeTests
{
	static int Count() { var level = (EELevelObject)LevelObject.getLevelObject(); return level.getEntities(0).Count + level.getEntities(1).Count + level.getEntities(2).Count; }
	static void Errs(string at) { Console.WriteLine(at + " count " + Count() + " selected " + CheatController.GetKeyCheats()?.GetSelectedCount()); foreach (var e in Globals.Errors.getAllExceptions()) Console.WriteLine("ERR " + e); Globals.Errors.clearExceptions(); }
	[Fact]
	public void Probe()
	{
		Cheats.PlayLevel();
		CheatController.LoadTempLevel(1);
		Game.FramesUntil(() => GameObject.Find("Data_Windows_EditorMainPanel") != null);
		Game.Frames(5);
		var editor = CheatController.GetKeyCheats();
		for (int i = 0; i < 3; i++) editor.SetLayerFrozen(i, false);
		var main = GameObject.Find("Data_Windows_EditorMainPanel").GetComponent<EditorPanels.EditorMainPanel>();
		var objs = main.getChildByName<NIDropDownList>("ObjectsDropDownList");
		objs.setSelectedItemIndex(0);
		Errs("open");
		try {
		Game.ClickAt(new Vector3(2f, 3f, 0f), KeyCode.LeftControl);
		Errs("placed");
		var e = editor.GetSingleSelected();
		var t = e?.GetComponentById<Events.TransformController>(Events.TransformController.TypeId);
		Console.WriteLine("pos " + t?.PositionX + "," + t?.PositionY);
		Game.Press(KeyCode.RightArrow); Errs("right"); Console.WriteLine("pos " + t?.PositionX + "," + t?.PositionY);
		Game.Press(KeyCode.LeftAlt, KeyCode.LeftArrow); Errs("nudge");
		Game.Press(KeyCode.Alpha2); Errs("layer2 " + editor.GetSingleSelected()?.GetComponentById<App.Data.ResetCounter>(App.Data.ResetCounter.TypeId).Value);
		Game.Press(KeyCode.Delete); Game.Frames(10); Errs("delete");
		Game.Press(KeyCode.LeftControl, KeyCode.Z); Game.Frames(60); Errs("undo");
		Game.Press(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z); Game.Frames(60); Errs("redo");
		Game.Press(KeyCode.LeftControl, KeyCode.S); Game.Frames(5); Errs("save");
		Console.WriteLine(System.IO.File.Exists("Assets/Resources/Common/Data/Levels/level001.txt"));
		} catch (Exception ex) { Console.WriteLine("THROWN " + ex); }
	}
}
