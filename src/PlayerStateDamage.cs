/// <summary>
/// A short stun after a hit. It also keeps the damage shown on the player, which follows the
/// hit points with violence on.
/// </summary>
public class PlayerStateDamage : PlayerController.State {

    public const int MaxDamageLevel = 2;

    private float _time;
    private int _damageLevel;

    public int DamageLevel {
        get { return _damageLevel; }
    }

    public override void Enter() {
        _time = 0f;
    }

    public override void Damage(EnemyAttack enemyAttack) {
        _time = 0f;
        Owner.AnimationUtil.Play(enemyAttack.AttackType == CombatEnums.AttackType.Strong ? "hit_strong" : "hit_weak");
        ReEvalDamageTexture();
    }

    public override void Update() {
        _time += Owner.CombatTimeWrapper.DeltaTime;
        if (_time >= Owner.PlayerCombatData.DamageTime) {
            Machine.SetState(Owner.StateIdle);
        }
    }

    /// <summary>Full damage, on death.</summary>
    public void SetDamageTexture() {
        _damageLevel = SettingsManager.Instance.ViolenceEnabled ? MaxDamageLevel : 0;
    }

    public void ReEvalDamageTexture() {
        _damageLevel = SettingsManager.Instance.ViolenceEnabled ? TextureLevel(Owner.GetHitPointsFactor()) : 0;
    }

    public void ClearDamageTexture() {
        _damageLevel = 0;
    }

    /// <summary>0 above two thirds of the hit points, 1 above one third, 2 below.</summary>
    public static int TextureLevel(float hitPointsFactor) {
        if (hitPointsFactor > 2f / 3f) {
            return 0;
        }
        return hitPointsFactor > 1f / 3f ? 1 : MaxDamageLevel;
    }
}
