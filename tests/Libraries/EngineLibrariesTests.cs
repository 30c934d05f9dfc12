/*
 * Exercises engine libraries on their own: the script engine's variables, labels, delays and
 * jumps, mesh animator sequences and stopping, object parenting, the logger's channel suppression,
 * and the asset cache. Tests that need a running game call Menu first and create their objects
 * under the main menu. The logger test works without booting. Each test destroys the objects it
 * makes.
 */
using System.Collections.Generic;
using AppGlobals;
using EditorFactories;
using Events;
using ni.animation.mesh;
using ni.game.based;
using ni.manuscript;
using ni.serialization;
using ni.utils.log;
using ni.utils.str;
using UnityEngine;
using Xunit;
using Logger = EditorFactories.Logger;

[Collection("Game")]
public class EngineLibrariesTests
{
	// The main menu is where a test's own objects and scripts stay: a level's unloading removes the scripts.
	private static void Menu()
	{
		// Boots with no profile text and waits until the main menu window has loaded.
		Game.Boot();
		Game.FramesUntil(() => Game.LoadedWindows.Contains("Data/Windows/mainMenuStandard"));
	}

	[Fact]
	public void ALoadedScriptRunsItsLoopWithDelaysToTheEnd()
	{
		Menu();
		// The loop adds 1 to n, waits 100, and jumps back until n equals 3. At the end, concat
		// joins n and one into text, "3" then "1", giving "31".
		Manuscript script = ManuscriptEngine.loadScript(JsonSerializer.createFromText(@"{""name"": ""lib.count"", ""state"": ""autorun"", ""script"": [
			{""cmd"": ""var"", ""name"": ""n"", ""value"": ""0""},
			{""cmd"": ""var"", ""name"": ""one"", ""value"": ""1""},
			{""cmd"": ""var"", ""name"": ""three"", ""value"": ""3""},
			{""cmd"": ""var"", ""name"": ""done"", ""value"": ""false""},
			{""cmd"": ""var"", ""name"": ""text""},
			{""cmd"": ""+"", ""label"": ""loop"", ""operand1"": ""n"", ""operand2"": ""one"", ""result"": ""n""},
			{""cmd"": ""delay"", ""time"": 100},
			{""cmd"": ""=="", ""operand1"": ""n"", ""operand2"": ""three"", ""result"": ""done""},
			{""cmd"": ""if"", ""operand1"": ""done"", ""goto"": ""end""},
			{""cmd"": ""goto"", ""operand1"": ""loop""},
			{""cmd"": ""concat"", ""label"": ""end"", ""operand1"": ""n"", ""operand2"": ""one"", ""result"": ""text""}
		]}"));
		bool completed = false;
		script.addCompletedListener(() => completed = true);
		int frames = 0;

		// The frame count is kept inside the condition, and 120 is given as the wait's bound.
		Game.FramesUntil(() => { frames++; return completed; }, 120);
		Assert.Equal("31", script.getVar("text").getValue());
		// The three delays must spread the run over at least 18 frames.
		Assert.True(frames >= 18);
		// A script that has run to its end is no longer found in the engine by its name.
		Assert.Null(ManuscriptEngine.getScript("lib.count"));
	}

	[Fact]
	public void ASequencePlaysItsFramesInOrderToItsEnd()
	{
		Menu();
		MeshAnimatorObject spinner = BaseObject.createObject<MeshAnimatorObject>(null, false);
		spinner.unSerialize(JsonSerializer.createFromText("{\"name\": \"spinner\", \"resName\": \"libs_spinner\", \"sequenceName\": \"spin\", \"playAnimation\": true}"));
		MeshAnimator animator = spinner.myMeshAnimator;
		bool ended = false;
		animator.setEndAnimationHook(() => ended = true);
		List<int> seen = new List<int>();

		Game.FramesUntil(() =>
		{
			// Records a frame only when it differs from the last one recorded, so seen holds each
			// shown frame once, in order.
			if (seen.Count == 0 || seen[seen.Count - 1] != animator.getCurrentSequenceFrame())
			{
				seen.Add(animator.getCurrentSequenceFrame());
			}
			return ended;
		}, 60);
		Assert.Equal(new[] { 0, 1, 2, 3 }, seen);
		// After the end, the mesh's first UV coordinate has a u of 0.75, checked to 3 decimals.
		Assert.Equal(0.75f, animator.GetComponent<MeshFilter>().sharedMesh.uv[0].x, 3);
		spinner.destroy();
	}

	[Fact]
	public void AStopWithoutACallbackPlaysTheOutSequenceAndEndsThePlay()
	{
		Menu();
		MeshAnimatorObject spinner = BaseObject.createObject<MeshAnimatorObject>(null, false);
		spinner.unSerialize(JsonSerializer.createFromText("{\"name\": \"spinner\", \"resName\": \"libs_spinner\", \"sequenceName\": \"spin\", \"playAnimation\": true}"));
		MeshAnimator animator = spinner.myMeshAnimator;
		// Stopped with no callback, the animator keeps playing for some frames before it ends.
		animator.stop();

		Game.FramesUntil(() => !animator.isPlaying(), 60);
		bool stopped = false;
		// On an animator that has already stopped, the callback passed to stop runs before stop
		// returns.
		animator.stop(() => stopped = true);
		Assert.True(stopped);
		spinner.destroy();
	}

	[Fact]
	public void AnObjectsParentIsTheNearestObjectAboveIt()
	{
		Menu();
		BaseObject outer = BaseObject.createObject<BaseObject>();
		BaseObject middle = BaseObject.createObject<BaseObject>();
		BaseObject inner = BaseObject.createObject<BaseObject>();
		outer.addChild(middle);
		middle.addChild(inner);

		// The parent is the direct holder, middle, not outer above it.
		Assert.Same(middle, inner.getParent());
		outer.destroy();
	}

	/// <summary>
	/// Keeps every message handed to it, in the order received.
	/// </summary>
	private class Collected : ILogger
	{
		public readonly List<LogMessage> Messages = new List<LogMessage>();

		public void log(LogMessage logInfo)
		{
			Messages.Add(logInfo);
		}
	}

	[Fact]
	public void TheLoggerPassesMessagesToItsLoggersExceptThoseOfSuppressedChannels()
	{
		Collected collected = new Collected();
		NILogger.addLogger(collected);
		// Arguments fill the format's placeholders: "{0} workers of {1}" becomes "3 workers of"
		// followed by the second argument.
		Logger.Log("core", "{0} workers of {1}", 3, "Ares");
		LoggerConfig config = new LoggerConfig();
		// From here, plain logs on the "noisy" channel are dropped, while errors on it still pass.
		config.unSerialize(JsonSerializer.createFromText("{\"suppress\": [{\"channel\": \"noisy\"}]}"));
		NILogger.setConfig(config);

		Logger.Log("noisy", "not shown");
		Logger.LogError("noisy", "shown");
		Logger.LogWarningToChannel("yellow", "res", "missing");
		// Loading the logger config replaces the one set above, so "noisy" logs pass again.
		Logger.LoadLoggerConfig();
		Logger.Log("noisy", "shown again");
		NILogger.removeLogger(collected);

		// Only the suppressed message is missing. The error keeps its severity, and the warning
		// keeps the channel it was sent to.
		Assert.Equal(new[] { "3 workers of Ares", "shown", "missing", "shown again" }, collected.Messages.ConvertAll(m => m.Text));
		Assert.Equal(LogSeverity.Error, collected.Messages[1].Severity);
		Assert.Equal("res", collected.Messages[2].Channel);
	}

	[Fact]
	public void TheAssetManagerLoadsAssetsOnceAndFallsBackToTheCommonFolder()
	{
		Menu();
		CachedAsset<TextAsset> config = Globals.Scene.TryGetAsset<TextAsset>(Str.create("Config/loggerConfig"));
		CachedAsset<Texture> atlas = Globals.Scene.TryGetAsset<Texture>(Str.create("Animation/libs"));

		Assert.Contains("suppress", config.Asset().text);
		Assert.NotNull(atlas.Asset());
		// A second request for the same path returns the same cached object.
		Assert.Same(atlas, Globals.Scene.TryGetAsset<Texture>(Str.create("Animation/libs")));
		// GetOrLoadCommon returns the entry that TryGetAsset already cached.
		Assert.Same(config, Globals.Scene.GetOrLoadCommon<TextAsset>(Str.create("Config/loggerConfig")));
		// For a missing asset, TryGetAsset returns null, while GetOrLoadCommon throws.
		Assert.Null(Globals.Scene.TryGetAsset<Sprite>(Str.create("Animation/nothing")));
		Assert.Throws<ModuleException>(() => Globals.Scene.GetOrLoadCommon<Sprite>(Str.create("Animation/nothing")));
	}
}
