using UnityEngine;

public class LevelTable : ScriptableObject {

    // The experience needed to reach level 2, 3, and so on.
    public int[] _experienceToLevel = new int[0];

    public int GetLevel(int experience) {
        int level = 1;
        foreach (int needed in _experienceToLevel) {
            if (experience >= needed) {
                level++;
            }
        }
        return level;
    }
}
