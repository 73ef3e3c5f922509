using UnityEngine;

/// <summary>A save document kept as a data file, such as the save a new game starts from.</summary>
public class SaveDocumentAsset : ScriptableObject {

    public TextAsset _save;

    public SaveDocument Document {
        get { return SaveDocument.Parse(_save.text); }
    }
}
