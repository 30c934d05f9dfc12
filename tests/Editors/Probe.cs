using System;
using AppGlobals;
using EditorFactories;
using ni.game.based;
using ni.game.gameresources.events;
using UnityEngine;
using Xunit;
[Collection("Game")]
public class ProbeTests
{
	[Fact]
	public void Probe()
	{
		Cheats.PlayLevel();
		CheatController.LoadTempLevel(1);
		try { Game.Frames(60); } catch (Exception ex) { Console.WriteLine("THROWN " + ex.Message); }
		Console.WriteLine("editor " + CheatController.GetKeyCheats() + " enabled " + CheatController.GetKeyCheats()?.IsEditorEnabled() + " paused " + Globals.IsPaused());
		foreach (var e in Globals.Errors.getAllExceptions()) Console.WriteLine("ERR " + e);
	}
}
