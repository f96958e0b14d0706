/*
 * Static app settings held as reactive flags, each written to PlayerPrefs as 0 or 1 whenever it
 * changes. Camera and light exclude each other: turning one on switches the other off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

public class VPreferences {
	public static BoolReactiveProperty soundEnabled = new BoolReactiveProperty (true);
	public static BoolReactiveProperty vibrationEnabled = new BoolReactiveProperty (true);
	public static BoolReactiveProperty cameraEnabled = new BoolReactiveProperty (false);
	public static BoolReactiveProperty lightEnabled = new BoolReactiveProperty (true);

	static VPreferences () {

		// DoOnSubscribe loads the stored value (default on) when the constructor subscribes, so
		// the first value emitted is the saved one and is written back unchanged.
		soundEnabled.DoOnSubscribe (() => {
				soundEnabled.Value = PlayerPrefs.GetInt ("SoundEnabled", 1) > 0;
			})
			.Select (b => b ? 1 : 0)
			.Subscribe (i => {
				PlayerPrefs.SetInt ("SoundEnabled", i);
			});

		vibrationEnabled.DoOnSubscribe (() => {
				vibrationEnabled.Value = PlayerPrefs.GetInt ("VibrationEnabled", 1) > 0;
			})
			.Select (b => b ? 1 : 0)
			.Subscribe (i => {
				PlayerPrefs.SetInt ("VibrationEnabled", i);
			});

		cameraEnabled.DoOnSubscribe (() => {
				// Unlike the other flags, camera defaults to off when nothing is stored.
				cameraEnabled.Value = PlayerPrefs.GetInt ("CameraEnabled", 0) > 0;
			})
			.Select (b => b ? 1 : 0)
			.Subscribe (i => {
				PlayerPrefs.SetInt ("CameraEnabled", i);
				// &= can only switch light off. Light's handler then clears camera only if light
				// is on, so the chain stops after one step.
				lightEnabled.Value &= !cameraEnabled.Value;
			});

		lightEnabled.DoOnSubscribe (() => {
				lightEnabled.Value = PlayerPrefs.GetInt ("LightEnabled", 1) > 0;
			})
			.Select (b => b ? 1 : 0)
			.Subscribe (i => {
				PlayerPrefs.SetInt ("LightEnabled", i);
				cameraEnabled.Value &= !lightEnabled.Value;
			});
	}
}
