/*
 * Checks the camera post effects, each added to a disabled camera object made after booting to the
 * main menu. PutOn gives an effect its settings as JSON, and MaterialOf reads BaseCameraEffect's
 * private _material field by reflection, so the shader properties can be compared with the
 * settings. Other tests run the glow effect on render textures, fire the saturation cheat through
 * key events, and open a window with fog to check the blur it sets up.
 */
using System.Reflection;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using ni.camera.effects;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class CameraEffectsTests
{
	private static Material MaterialOf(BaseCameraEffect effect)
	{
		// Reads the effect's private _material field by reflection.
		return (Material)typeof(BaseCameraEffect).GetField("_material", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(effect);
	}

	private static GameObject Camera()
	{
		Game.Boot();
		Game.FramesUntil(() => Game.LoadedWindows.Contains("Data/Windows/mainMenuStandard"));
		GameObject camera = new GameObject("Effects camera");
		// The camera is disabled, so it does not render; the effects are checked through their
		// materials and direct calls.
		camera.AddComponent<Camera>().enabled = false;
		return camera;
	}

	// The effect is put on the camera and given its settings as a level file gives them.
	private static Material PutOn<T>(GameObject camera, string settings) where T : BaseCameraEffect
	{
		T effect = camera.AddComponent<T>();
		// The settings are joined after a name entry, e.g. "\"_Radius\": 7" gives {"name":
		// "Effects camera", "_Radius": 7}.
		effect.unSerialize(JsonSerializer.createFromText("{\"name\": \"Effects camera\", " + settings + "}"));
		return MaterialOf(effect);
	}

	[Fact]
	public void EachEffectOnTheCameraSetsItsMaterialFromItsSettings()
	{
		GameObject camera = Camera();
		// Color.red as its serialized string in quotes, ready for JSON; it reads back from a
		// material as Vector4(1, 0, 0, 1).
		string red = "\"" + SerializerHelper.stringFromColor(Color.red) + "\"";

		Material clouds = PutOn<CloudsEffect>(camera, "\"_Amount\": 0.5, \"_Cloudiness\": 2, \"_Transparancy\": 0.75, \"_Speed\": 3, \"_Color\": " + red);
		Assert.Equal(0.5f, clouds.GetFloat("_Amount"));
		Assert.Equal(0.75f, clouds.GetFloat("_Transparancy"));
		Assert.Equal(3f, clouds.GetFloat("_Speed"));
		Assert.Equal(new Vector4(1f, 0f, 0f, 1f), clouds.GetVector("_Color"));
		Assert.Equal("VellaLio/Clouds/Clouds", clouds.shader.name);
		Assert.Equal(new Vector4(1f, 0f, 0f, 1f), PutOn<ComplexTintEffect>(camera, "\"_StencilID\": 4, \"_Color\": " + red).GetVector("_Color"));
		// Only one setting of each further effect is checked.
		Assert.Equal(7f, PutOn<GaussianBlurEffect>(camera, "\"_Radius\": 7, \"_Resolution\": 400").GetFloat("_Radius"));
		Assert.Equal(0.25f, PutOn<GhostEffect>(camera, "\"_Iterations\": 3, \"_ShadowBrightness\": 0.25").GetFloat("_ShadowBrightness"));
		Assert.Equal(0.6f, PutOn<HsbaEffect>(camera, "\"_HSLRangeMin\": 0.2, \"_HSLRangeMax\": 0.6").GetFloat("_HSLRangeMax"));
		Assert.Equal(1.5f, PutOn<SinCosDistortionEffect>(camera, "\"_AX\": 1.5, \"_TimeScale\": 2").GetFloat("_AX"));
		Assert.Equal(new Vector4(1f, 0f, 0f, 1f), PutOn<SunRaysEffect>(camera, "\"_X\": 0.1, \"_RayColor1\": " + red + ", \"_RayColor2\": " + red).GetVector("_RayColor2"));
		Assert.Equal(0.3f, PutOn<TintEffect>(camera, "\"_Intensity\": 0.3, \"_Tint\": " + red).GetFloat("_Intensity"));
		Assert.Equal(0.4f, PutOn<Tint2Effect>(camera, "\"_Intensity\": 0.4, \"_Tint\": " + red).GetFloat("_Intensity"));
		Assert.Equal(0.9f, PutOn<WaterShineEffect>(camera, "\"_CellSize\": 5, \"_AlphaShine\": 0.9").GetFloat("_AlphaShine"));
		Assert.Equal(6f, PutOn<WaterSurfaceEffect>(camera, "\"_ScrollX\": 0.5, \"_AmplitudeX\": 6").GetFloat("_AmplitudeX"));
		CartoonWaterEffect water = camera.AddComponent<CartoonWaterEffect>();
		water.Spread = 12f;
		// The material is built from Spread, set as a property rather than through JSON; _Scale
		// reads 256 without being set here.
		water.explicitOnCreated();
		Assert.Equal(12f, MaterialOf(water).GetFloat("_Spread"));
		Assert.Equal(256f, MaterialOf(water).GetFloat("_Scale"));
		// These three effects are checked only for the folder of their shader name.
		foreach (BaseCameraEffect plain in new BaseCameraEffect[] { camera.AddComponent<PixellatorEffect>(), camera.AddComponent<RainEffect>(), camera.AddComponent<SepiaEffect>() })
		{
			Assert.StartsWith("VellaLio/Other/", plain.shader.name);
		}
		Object.Destroy(camera);
	}

	[Fact]
	public void TheGlowEffectRendersItsHighlightsIntoTheCamerasTarget()
	{
		GameObject camera = Camera();
		GlowPostEffect glow = camera.AddComponent<GlowPostEffect>();
		RenderTexture source = new RenderTexture(64, 64, 0);
		RenderTexture target = new RenderTexture(64, 64, 0);

		glow.OnRenderImage(source, target);
		Assert.Equal("VellaLio/Blur/GaussianBlur", glow.shader.name);
		// After the call the target is the active render texture; it is set back to null so it
		// does not stay active after the test.
		Assert.Same(target, RenderTexture.active);
		RenderTexture.active = null;
		Object.Destroy(camera);
	}

	[Fact]
	public void TheSaturationCheatChangesTheMainCamerasSaturation()
	{
		Camera();
		CheatController.RegisterShortcuts();
		// Binds the Home key to the cheat's action, so the key events below trigger it.
		Globals.Shortcuts.registerShortcutCombination(KeyCode.Home, Str.create("cheat.changeCameraSaturation"));
		HsbaEffect hsba = Globals.MainCamera().GetComponent<HsbaEffect>();
		float before = MaterialOf(hsba).GetVector("_HSLAAdjust").y;

		Globals.Events.fireEvent(new KeyDownEvent(KeyCode.Home));
		Globals.Events.fireEvent(new KeyUpEvent(KeyCode.Home));

		// The saturation, the y part of _HSLAAdjust, rises by 0.1, compared to 4 decimal places.
		Assert.Equal(before + 0.1f, MaterialOf(hsba).GetVector("_HSLAAdjust").y, 4);
		// Removes the binding so it does not carry into other tests.
		Globals.Shortcuts.unRegisterShortcutAction(Str.create("cheat.changeCameraSaturation"));
	}

	[Fact]
	public void AWindowOpenedWithFogBlursTheBackgroundThroughTheCamerasBlurEffect()
	{
		Camera();
		UIWindowBaseObject window = Globals.Windows.openWindow<UIWindowBaseObject>(Str.create("Data/Windows/InfoTooltip"), WindowType.Popup);
		bool opened = false;

		Globals.Windows.openWithFog(window, () => opened = true);
		RapidBlurEffect blur = Globals.MainCamera().GetComponent<RapidBlurEffect>();
		Assert.Equal(8f, MaterialOf(blur).GetFloat("_Radius"));
		// The resolution is the screen height over 8, e.g. 135 for a height of 1080.
		Assert.Equal(Screen.height / 8f, MaterialOf(blur).GetFloat("_Resolution"));
		Assert.Equal(1f, MaterialOf(blur).GetFloat("_HorizontalStep"));
		Assert.False(blur.enabled);
		// The callback passed to openWithFog runs once the window has opened.
		Game.FramesUntil(() => opened);
		Assert.True(window.gameObject.activeSelf);
		// The window is removed and destroyed so it does not stay over later tests.
		Globals.Windows.removeWindow(window);
		window.destroy();
	}
}
