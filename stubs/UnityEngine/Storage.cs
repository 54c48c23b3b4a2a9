// Stand-in for the Unity engine (not the engine itself): PlayerPrefs kept in a plain file, and
// JsonUtility over public fields, on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Kept in the file the environment variable UNITY_PLAYERPREFS names, or in playerprefs.txt in
    /// the temp folder: one "key<TAB>i|f<TAB>value" line each. Save writes the file.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "playerprefs.txt") : path;
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length == 3)
                            {
                                values[parts[0]] = parts[1] + parts[2];
                            }
                        }
                    }
                }
                return values;
            }
        }

        /// <summary>
        /// Drops what was not saved and reads the file again, as a new run would.
        /// </summary>
        internal static void Reload()
        {
            values = null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            return Values.TryGetValue(key, out value) && value[0] == 'i' ? int.Parse(value.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string value;
            return Values.TryGetValue(key, out value) && value[0] == 'f' ? float.Parse(value.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                text.Append(pair.Key).Append('\t').Append(pair.Value[0]).Append('\t').Append(pair.Value.Substring(1)).Append('\n');
            }
            File.WriteAllText(FilePath, text.ToString());
        }
    }

    /// <summary>
    /// Reads and writes the public fields of [Serializable] classes, with arrays, lists and nested
    /// classes. A field missing from the text keeps its default; delegate fields are skipped.
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Empty text gives null; text that is not a JSON object throws ArgumentException.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    if (document.RootElement.ValueKind != JsonValueKind.Object)
                    {
                        throw new ArgumentException("JSON must represent an object type.");
                    }
                    return (T)Read(document.RootElement, typeof(T));
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                {
                    Write(writer, obj, obj.GetType());
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            // Only public instance fields are read and written in this stub, while Unity's
            // JsonUtility also takes private fields marked [SerializeField].
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!field.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    yield return field;
                }
            }
        }

        static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        static object Read(JsonElement element, Type type)
        {
            if (type == typeof(string))
            {
                return element.ValueKind == JsonValueKind.String ? element.GetString() : (element.ValueKind == JsonValueKind.Null ? null : element.GetRawText());
            }
            if (type == typeof(bool))
            {
                return element.ValueKind == JsonValueKind.True;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                if (element.ValueKind != JsonValueKind.Number)
                {
                    return Activator.CreateInstance(type);
                }
                double number = element.GetDouble();
                return type.IsEnum ? Enum.ToObject(type, (long)number) : Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            }
            Type elementType = ElementType(type);
            if (elementType != null)
            {
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                if (element.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        items.Add(Read(item, elementType));
                    }
                }
                if (!type.IsArray)
                {
                    return items;
                }
                Array array = Array.CreateInstance(elementType, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            // Any class-typed field is created and filled here whether or not its type is marked
            // [Serializable]; Unity's serializer leaves out fields whose class type is not
            // serializable.
            object result = Activator.CreateInstance(type, true);
            if (element.ValueKind == JsonValueKind.Object)
            {
                foreach (FieldInfo field in Fields(type))
                {
                    JsonElement value;
                    if (element.TryGetProperty(field.Name, out value))
                    {
                        field.SetValue(result, Read(value, field.FieldType));
                    }
                }
            }
            return result;
        }

        static void Write(Utf8JsonWriter writer, object value, Type type)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type.IsPrimitive || type.IsEnum)
            {
                writer.WriteRawValue(Convert.ToString(type.IsEnum ? Convert.ToInt64(value) : value, CultureInfo.InvariantCulture));
            }
            else if (ElementType(type) != null)
            {
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        Write(writer, item, ElementType(type));
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                writer.WriteStartObject();
                if (value == null)
                {
                    value = Activator.CreateInstance(type, true);
                }
                foreach (FieldInfo field in Fields(type))
                {
                    writer.WritePropertyName(field.Name);
                    Write(writer, field.GetValue(value), field.FieldType);
                }
                writer.WriteEndObject();
            }
        }
    }
}
