/// <summary>What the enemy calls on the player it fights.</summary>
public interface IPlayerController {

    CombatEnums.AttackedResult Attacked(EnemyAttack enemyAttack);
    void EnemyDied();
    void StartParry();
    void StartedStageTransition(int nextStageIndex);
}
