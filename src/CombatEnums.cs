/// <summary>
/// Groups the combat enums: swipe and dodge directions, the player's screen position, weak or
/// strong attacks, and the outcome of being attacked or of landing a hit.
/// </summary>
public class CombatEnums {

    public enum Direction {
        None,
        Left,
        Right,
        Up,
        Down
    }

    public enum DodgeDirection {
        None,
        Left,
        Right
    }

    public enum PlayerScreenPosition {
        Center,
        Left,
        Right
    }

    public enum AttackType {
        Weak,
        Strong
    }

    public enum AttackedResult {
        Damage,
        Dodge,
        Block
    }

    public enum HitResult {
        Hit,
        Blocked,
        Missed
    }
}
