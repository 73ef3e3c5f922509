using UnityEngine;

public class ItemPotion : ItemData {

    public PlayerPotionSystem.PotionTypes _type;
    // The buff: a multiplier of attack power, or of the stamina drain and regeneration buffs.
    public float _value = 1f;
    // Seconds the buff lasts, which is also the time before another potion of the type is ready.
    public float _duration;

    public PlayerPotionSystem.PotionTypes Type {
        get { return _type; }
    }

    public float Value {
        get { return _value; }
    }

    public float Duration {
        get { return _duration; }
    }
}
