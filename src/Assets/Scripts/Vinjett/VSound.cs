/*
 * Plays clips by name through the first VSound found, inactive ones included, on either a new
 * temporary object or that VSound's own AudioSource; new sources are tracked so DestroyAllSounds
 * can remove them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VSound : MonoBehaviour {
	public const string TAP_CLIP_NAME = "tap";

	public List<AudioClip> clips;

	static List<AudioSource> sourceList = new List<AudioSource> ();

	static VSound Inst {
		get { return Resources.FindObjectsOfTypeAll<VSound> ().FirstOrDefault (); }
	}

	public static void Click () {
		Play (TAP_CLIP_NAME);
	}

	public static void Play (string nameClip) {
		Play (nameClip, false, true, true, 1);
	}

	public static void Play (string nameClip, bool isLoop, bool isNewSource, bool isDestroy, float pitch) {
		// Nothing plays, and nothing is logged, when sound is off or no VSound exists; an unknown
		// name only logs a warning.
		if (!VPreferences.soundEnabled.Value || !Inst)
			return;
		AudioClip clip = Inst.clips.FirstOrDefault (x => x.name == nameClip);
		if (clip == null) {
			Debug.LogWarning ("Звук не найден <b>" + nameClip + "</b>");
			return;
		}
		AudioSource source = isNewSource ? new GameObject ("sound_" + nameClip).AddComponent<AudioSource> () : Inst.GetComponent<AudioSource> ();
		if (isNewSource)
			sourceList.Add (source);
		source.clip = clip;
		source.loop = isLoop;
		source.pitch = pitch;
		source.Play ();
		// Only a new, non-looping source with isDestroy set removes itself after the clip's
		// length; others stay until DestroyAllSounds.
		if (isNewSource && isDestroy && !isLoop)
			Destroy (source.gameObject, clip.length);
	}

	public static void DestroyAllSounds () {
		foreach (AudioSource source in sourceList)
			if (source)
				Destroy (source.gameObject);
		sourceList.Clear ();
	}
}
