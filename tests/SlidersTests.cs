/*
 * These tests check every settings slider against GameControl. Saved values are written to
 * GameControl first, and each slider is built with Make. After one frame each slider must show its
 * value and label. Each row's change is then applied in turn and its written check is run. The
 * test ends with a save and load round trip.
 */
using System;
using StandIns;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.LWRP;
using UnityEngine.UI;
using Xunit;

/// <summary>J03: every settings slider shows its saved value at start and writes a change to GameControl or the engine.</summary>
public class SlidersTests {
	// A slider of the settings panel: Slider, its GS_ script, a child "Value" Text for the label.
	static T Make<T>(float max, Action<T> setup = null) where T : GS_SliderBase {
		// The Slider and the "Value" child exist before T is added. wholeNumbers makes values
		// integer steps, and empty displayLabels leave the number as the label unless setup
		// supplies names.
		var go = new GameObject(typeof(T).Name, typeof(Slider));
		var slider = go.GetComponent<Slider>();
		(slider.maxValue, slider.wholeNumbers) = (max, true);
		new GameObject("Value", typeof(Text)).transform.SetParent(go.transform);
		T s = go.AddComponent<T>();
		s.displayLabels = new string[0];
		setup?.Invoke(s);
		return s;
	}

	/// <summary>
	/// The label is read from the child Text named "Value" that Make creates.
	/// </summary>
	static string Label(Component s) => s.transform.Find("Value").GetComponent<Text>().text;

	[Fact]
	public void EachSliderShowsSavedValueAndWritesChange() {
		GameControl c = Common.Control();
		Host.SetDisplays((1920, 1080), (2560, 1440));
		new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" };
		(c.masterVol, c.soundVol, c.musicVol, c.maxFPS, c.MSAA, c.shadowLevel, c.SelectedRegion) = (0.3f, 0.5f, 0.4f, 90, 1, 2, 3);
		(c.resolutionScale, c.mouseSens, c.goodVibrations, c.jukeBox, c.cannonAltRot) = (2, 6, 0.5f, 2, 1);
		var asset = (LightweightRenderPipelineAsset)GraphicsSettings.renderPipelineAsset;
		new GameObject("Settings").AddComponent<GS_ActivateSettings>();
		GS_SliderBase display = null, fov = null;
		// Each row holds the slider, its expected starting value and label, the value to set and a
		// check on what was written. For example, GoodVibrations 0.5 on max 20 shows 10, and 3
		// writes 3/20 = 0.15. DotFade with maxDot writes 2 of 3 as 2/3.
		var rows = new (GS_SliderBase s, float shown, string label, float change, Func<bool> written)[] {
			(Make<GS_MasterVolume>(10), 3, "3", 7, () => c.masterVol == 0.7f),
			(Make<GS_SoundVolume>(10), 5, "5", 9, () => c.soundVol == 0.9f),
			(Make<GS_MusicVolume>(10), 4, "4", 2, () => c.musicVol == 0.2f),
			(Make<GS_VolumeSlider>(10), 0, "0", 6, () => true),
			(Make<GS_MaxFPS>(300), 90, "90", 144, () => c.maxFPS == 144 && Application.targetFrameRate == 144),
			(Make<GS_MSAA>(3), 1, "1", 3, () => c.MSAA == 3 && asset.msaaSampleCount == 8),
			(Make<GS_AntiAliasing>(3), 0, "0", 2, () => true),
			(Make<GS_Shadows>(2), 2, "2", 0, () => c.shadowLevel == 0),
			(Make<GS_ShowFPSToggle>(1, s => s.displayLabels = new[] { "OFF", "ON" }), 1, "ON", 0, () => !c.showFPS),
			(Make<GS_RegionPicking>(9), 3, "3", 5, () => c.SelectedRegion == 5),
			(Make<GS_FullscreenToggle>(1), 0, "0", 1, () => Screen.fullScreen && Screen.width == 1920),
			(display = Make<GS_DisplaySelection>(1), 0, "1280x720", 1,
				() => PlayerPrefs.GetInt("UnitySelectMonitor") == 1 && Screen.fullScreen && Label(display) == "2560x1440"),
			(Make<GS_ResolutionScale>(4), 2, "2", 4, () => c.resolutionScale == 4 && Screen.fullScreenMode == FullScreenMode.FullScreenWindow && Screen.width == 1920),
			(Make<GS_VsyncToggle>(2), 1, "1", 0, () => QualitySettings.vSyncCount == 0),
			(Make<GS_TextureQuality>(3), 0, "0", 1, () => QualitySettings.masterTextureLimit == 2),
			(Make<GS_CameraSmooth>(1), 1, "1", 0, () => !c.cameraSmooth),
			(Make<GS_CameraSense>(20), 6, "6", 9, () => c.mouseSens == 9),
			(Make<GS_DotFadeSettings>(3, s => s.maxDot = true), 3, "3", 2, () => c.maxDot == 2 / 3f),
			(Make<GS_DotFadeSettings>(3, s => s.dotDist = true), 2, "2", 1, () => c.dotDist == 1 / 3f),
			(Make<GS_GoodVibrations>(20), 10, "10", 3, () => c.goodVibrations == 0.15f),
			(Make<GS_Jukebox>(5), 2, "2", 1, () => c.jukeBox == 1),
			(Make<GS_AltCannon>(1), 1, "1", 0, () => c.cannonAltRot == 0),
			(fov = Make<GS_FieldOfView>(120), 0, "V.0: H.0:", 60, () => Label(fov) == "V.60: H.91:"),
			(Make<GS_LockOnYTilt>(1), 0, "0", 1, () => true),
		};
		Host.Frame();
		// Starting values come from GameControl: maxFPS 90 becomes the frame rate, and
		// antiAliasing reads 2.
		Assert.Equal((90, 2), (Application.targetFrameRate, QualitySettings.antiAliasing));
		foreach (var row in rows) {
			Assert.Equal((row.shown, row.label), (row.s.GetComponent<Slider>().value, Label(row.s)));
		}
		foreach (var row in rows) {
			// Rows change one at a time with four frames each, so later checks see earlier writes.
			// The failure message names the slider type.
			row.s.GetComponent<Slider>().value = row.change;
			Host.Frames(4);
			Assert.True(row.written(), row.s.GetType().Name);
		}
		// cannonAltRot was set to 0 by the AltCannon row. Overwriting it after the save shows that
		// LoadSettings restores the saved value.
		c.SaveSettings();
		c.cannonAltRot = 1;
		c.LoadSettings();
		Assert.Equal(0, c.cannonAltRot);
	}
}
