using UnityEngine;
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// Saves and loads the player's data as JSON files under Application.persistentDataPath.
/// </summary>
public static class JsonUtils<T> {
	
	private static readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings {
		ObjectCreationHandling = ObjectCreationHandling.Replace,
		TypeNameHandling = TypeNameHandling.None,
		Formatting = Formatting.Indented
	};
	
	public static void Save(string fileName, T data, bool encrypt) {
		string json = JsonConvert.SerializeObject(data, serializerSettings);
		File.WriteAllText(GetPath(fileName), json);
	}
	
	/// <summary>
	/// Loads the file into data. Returns null on success, a FileLoadException when there is no such file, else what went wrong.
	/// </summary>
	public static Exception Load(string fileName, out T data, GameUtils.ELoadType loadType) {
		data = default(T);
		string path = GetPath(fileName);
		if (!File.Exists(path)) {
			return new FileLoadException("No saved data", fileName);
		}
		try {
			data = JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8), serializerSettings);
			if (data == null) {
				return new FileLoadException("Empty saved data", fileName);
			}
		} catch (Exception e) {
			Debug.LogError("JsonUtils: could not read " + fileName + ": " + e.Message);
			return e;
		}
		return null;
	}
	
	private static string GetPath(string fileName) {
		Directory.CreateDirectory(Application.persistentDataPath);
		return Path.Combine(Application.persistentDataPath, fileName);
	}
}
