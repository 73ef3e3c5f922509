using System;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// A node of the save tree: named values that are strings, numbers, booleans or other nodes. A
/// missing key reads as null.
/// </summary>
public class SaveObject {

    private Dictionary<string, object> _values = new Dictionary<string, object>();

    public object this[string key] {
        get {
            object value;
            // A key stored with a null value also reads as null, so the getters return their
            // default.
            return _values.TryGetValue(key, out value) ? value : null;
        }
        set { _values[key] = value; }
    }

    public ICollection<string> Keys {
        get { return _values.Keys; }
    }

    public int GetInt(string key, int defaultValue) {
        object value = this[key];
        // Numbers read from a file are doubles; Convert.ToInt32 rounds them to the nearest
        // integer, with halves going to the even one, so 2.5 gives 2.
        return value == null ? defaultValue : Convert.ToInt32(value);
    }

    public float GetFloat(string key, float defaultValue) {
        object value = this[key];
        return value == null ? defaultValue : Convert.ToSingle(value);
    }

    public bool GetBool(string key, bool defaultValue) {
        object value = this[key];
        // A value of another type, such as a number under this key, throws InvalidCastException.
        return value == null ? defaultValue : (bool)value;
    }

    public string GetString(string key, string defaultValue) {
        object value = this[key];
        return value == null ? defaultValue : (string)value;
    }

    internal void Write(Utf8JsonWriter writer) {
        writer.WriteStartObject();
        foreach (KeyValuePair<string, object> pair in _values) {
            writer.WritePropertyName(pair.Key);
            // Anything that is not a node, string or bool is written as a number, so an int saved
            // as 5 reads back as the double 5.
            if (pair.Value is SaveObject) {
                ((SaveObject)pair.Value).Write(writer);
            }
            else if (pair.Value is string) {
                writer.WriteStringValue((string)pair.Value);
            }
            else if (pair.Value is bool) {
                writer.WriteBooleanValue((bool)pair.Value);
            }
            else {
                // Throws for a value that Convert cannot turn into a double.
                writer.WriteNumberValue(Convert.ToDouble(pair.Value));
            }
        }
        writer.WriteEndObject();
    }

    internal static SaveObject Read(JsonElement json) {
        SaveObject saveObject = new SaveObject();
        foreach (JsonProperty member in json.EnumerateObject()) {
            switch (member.Value.ValueKind) {
                case JsonValueKind.Object:
                    saveObject[member.Name] = Read(member.Value);
                    break;
                case JsonValueKind.String:
                    saveObject[member.Name] = member.Value.GetString();
                    break;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    saveObject[member.Name] = member.Value.GetBoolean();
                    break;
                default:
                    // JSON arrays and nulls also land here, and GetDouble throws for them, so the
                    // whole parse fails.
                    saveObject[member.Name] = member.Value.GetDouble();
                    break;
            }
        }
        return saveObject;
    }
}
