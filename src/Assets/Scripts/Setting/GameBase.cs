/*
 * Asset holding a single shared selection index, starting at zero.
 */
using UnityEngine;

public class GameBase : ScriptableObject {
	public int choose = 0;
}
