/*
 * Forwards each animation event's name to one static subject shared by all instances.
 */
using UnityEngine;
using UniRx;

public class VAnimatorEvent : MonoBehaviour {
	public static Subject<string> eventAnima = new Subject<string> ();

	public void AnimaEvent (string nameEvent) {
		eventAnima.OnNext (nameEvent);
	}
}
