/*
 * Serializes objects to JSON with their type names and stores them in PlayerPrefs under a key,
 * then reads them back as the same concrete types. On load, a custom binder limits which of the
 * types named in the JSON may be created.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class PlayerPrefsSerializer {
	static JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects, SerializationBinder = new GameTypesBinder () };

	class GameTypesBinder : DefaultSerializationBinder {
		public override Type BindToType (string assemblyName, string typeName) {
			// Types from any assembly other than the one that declares DataSave resolve to null,
			// so the next check rejects them.
			var type = assemblyName == typeof (DataSave).Assembly.GetName ().Name ? base.BindToType (assemblyName, typeName) : null;
			// Types that are not marked serializable are also refused, so loading fails with an
			// exception instead of building them.
			if (type == null || !type.IsSerializable)
				throw new JsonSerializationException ("Type not allowed in saved data: " + typeName);
			return type;
		}
	}

	public static void Save (string key, object obj) {
		PlayerPrefs.SetString (key, JsonConvert.SerializeObject (obj, settings));
	}

	public static object Load (string key) {
		return JsonConvert.DeserializeObject (PlayerPrefs.GetString (key), settings);
	}
}
