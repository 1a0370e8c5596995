// Stand-in for UnityEngine's JsonUtility: fills the public and [SerializeField] fields of [Serializable] classes
// (arrays, List<T>, nested classes, enums as numbers) from JSON (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				// Any type is created here, including a Component. Unity's FromJson throws instead
				// of creating a new MonoBehaviour or ScriptableObject.
				object target = Activator.CreateInstance(type, true);
				Fill(target, doc.RootElement);
				return target;
			}
		}

		static void Fill(object target, JsonElement json)
		{
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialization.IsSerialized(f) || !json.TryGetProperty(f.Name, out JsonElement value)) continue;
					if (Read(f.FieldType, value, f.GetValue(target), out object result)) f.SetValue(target, result);
				}
		}

		static bool Read(Type type, JsonElement json, object existing, out object result)
		{
			result = null;
			switch (json.ValueKind)
			{
				case JsonValueKind.Number:
					if (type.IsEnum) { result = Enum.ToObject(type, json.GetInt64()); return true; }
					if (!type.IsPrimitive || type == typeof(bool) || type == typeof(char)) return false;
					result = Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture);
					if (type == typeof(long) && json.TryGetInt64(out long l)) result = l;
					return true;
				case JsonValueKind.True:
				case JsonValueKind.False:
					if (type != typeof(bool)) return false;
					result = json.GetBoolean();
					return true;
				case JsonValueKind.String:
					if (type == typeof(string)) { result = json.GetString(); return true; }
					return false;
				case JsonValueKind.Array:
					Type element = type.IsArray ? type.GetElementType()
						: type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
					if (element == null) return false;
					var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
					foreach (JsonElement item in json.EnumerateArray())
						items.Add(Read(element, item, null, out object v) ? v : Default(element));
					if (type.IsArray)
					{
						Array array = Array.CreateInstance(element, items.Count);
						items.CopyTo(array, 0);
						result = array;
					}
					else result = items;
					return true;
				case JsonValueKind.Object:
					if (type.IsPrimitive || type == typeof(string) || !type.IsDefined(typeof(SerializableAttribute), false) || typeof(Object).IsAssignableFrom(type)) return false;
					result = existing ?? Activator.CreateInstance(type, true);
					Fill(result, json);
					return true;
				default:
					return false;
			}
		}

		static object Default(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			if (type == typeof(string)) return "";
			return null;
		}
	}
}
