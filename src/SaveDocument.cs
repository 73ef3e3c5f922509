using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>A save tree with its format version, kept in one file as JSON.</summary>
public class SaveDocument {

    private SaveObject _root = new SaveObject();

    public int Version { get; set; }

    public SaveObject Root {
        get { return _root; }
    }

    public bool Save(string path) {
        try {
            // File.Create replaces any file already at the path.
            using (FileStream stream = File.Create(path)) {
                // The writer is disposed before the stream, so its buffered JSON is flushed into
                // the file before the file closes.
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true })) {
                    writer.WriteStartObject();
                    writer.WriteNumber("Version", Version);
                    writer.WritePropertyName("Root");
                    _root.Write(writer);
                    writer.WriteEndObject();
                }
            }
            return true;
        }
        catch (IOException e) {
            Debug.Log("Save failed: " + e.Message);
            return false;
        }
        catch (UnauthorizedAccessException e) {
            Debug.Log("Save failed: " + e.Message);
            return false;
        }
    }

    /// <summary>Null when the file cannot be read.</summary>
    public static SaveDocument Load(string path) {
        try {
            return Parse(File.ReadAllText(path));
        }
        catch (Exception e) {
            Debug.Log("No save read from " + path + ": " + e.Message);
            return null;
        }
    }

    public static SaveDocument Parse(string text) {
        // Throws on malformed JSON or a missing key; only Load catches this.
        using (JsonDocument json = JsonDocument.Parse(text)) {
            SaveDocument document = new SaveDocument();
            document.Version = json.RootElement.GetProperty("Version").GetInt32();
            document._root = SaveObject.Read(json.RootElement.GetProperty("Root"));
            return document;
        }
    }
}
