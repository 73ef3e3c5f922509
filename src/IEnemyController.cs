public interface IEnemyController {

    float GetTotalHitPoints();
    float CurrentHitPoints { get; }
    /// <summary>The attack the enemy is winding up, or null.</summary>
    EnemyAttack CurrentAttack { get; }
    CombatEnums.HitResult ReceiveHit(CombatEnums.Direction direction, float damage);
    void SetVorpalWeapon(bool vorpal, ItemWeapon.WeaponTypes weaponType);
    void PlayerDied();
}
