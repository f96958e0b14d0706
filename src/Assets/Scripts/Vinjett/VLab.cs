/*
 * Spawns a prefab at a parent's position and rotation and parents it there, and finds a descendant
 * by name, inactive ones and the parent itself included.
 */
using System.Linq;
using UnityEngine;

public static class VLab {
	public static GameObject spawnObj (GameObject prefab, Transform parent) {
		GameObject obj = Object.Instantiate (prefab, parent.position, parent.rotation);
		obj.transform.SetParent (parent);
		return obj;
	}

	public static GameObject findChildObj (Transform parent, string nameObj) {
		Transform child = parent.GetComponentsInChildren<Transform> (true).FirstOrDefault (x => x.name == nameObj);
		return child == null ? null : child.gameObject;
	}
}
