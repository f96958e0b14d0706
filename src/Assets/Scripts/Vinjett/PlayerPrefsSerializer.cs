using Newtonsoft.Json;
using UnityEngine;

public static class PlayerPrefsSerializer {
	static JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects };

	public static void Save (string key, object obj) {
		PlayerPrefs.SetString (key, JsonConvert.SerializeObject (obj, settings));
	}

	public static object Load (string key) {
		return JsonConvert.DeserializeObject (PlayerPrefs.GetString (key), settings);
	}
}
