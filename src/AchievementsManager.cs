/*
 * Keeps the list of unlocked achievement ids and saves it as one comma-joined string; the
 * per-combat counters are only ever cleared here.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Keeps the achievements unlocked, and the values counted during the current combat.</summary>
public class AchievementsManager : MonoBehaviour {

    private List<string> _unlocked = new List<string>();
    private Dictionary<string, int> _combatValues = new Dictionary<string, int>();

    public List<string> Unlocked {
        get { return _unlocked; }
    }

    public void ResetCombatValues() {
        _combatValues.Clear();
    }

    public void Save(SaveObject saveObject, SaveDocument document) {
        // For example, ["a", "b"] is saved as "a,b".
        saveObject["Unlocked"] = string.Join(",", _unlocked);
    }

    public void Load(SaveObject saveObject, SaveDocument document) {
        _unlocked.Clear();
        string unlocked = saveObject == null ? string.Empty : saveObject.GetString("Unlocked", string.Empty);
        // A null save object or a missing key gives an empty string, and RemoveEmptyEntries turns
        // it into an empty list rather than one "" entry.
        _unlocked.AddRange(unlocked.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
    }
}
