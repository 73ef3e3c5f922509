/*
 * Runtime player settings: current and base stats, and the blob shadow prefabs that
 * ModelSpawner.InitPlayer attaches. Both groups are created once with the config and exposed
 * without setters, so callers change their members in place.
 */
using UnityEngine;

public class PlayerConfig {

    public class PlayerStats {

        /// <summary>
        /// The four buff multipliers start at 1, which leaves any value they multiply unchanged.
        /// Hp, stamina and attack power start at 0 until set.
        /// </summary>
        public PlayerStats() {
            StaminaDrainBuff = 1f;
            BaseStaminaDrainBuff = 1f;
            StaminaRegenerationBuff = 1f;
            BaseStaminaRegenerationBuff = 1f;
        }

        public float Hp { get; set; }
        public float BaseHp { get; set; }
        public float StartingHp { get; set; }
        public float Stamina { get; set; }
        public float BaseStamina { get; set; }
        public float AttackPower { get; set; }
        public float BaseAttackPower { get; set; }
        public float StaminaDrainBuff { get; set; }
        public float BaseStaminaDrainBuff { get; set; }
        public float StaminaRegenerationBuff { get; set; }
        public float BaseStaminaRegenerationBuff { get; set; }
    }

    public class PlayerVisual {

        public GameObject ModelLeftBlobShadow { get; set; }
        public GameObject ModelRightBlobShadow { get; set; }
    }

    private PlayerStats _stats = new PlayerStats();
    private PlayerVisual _visual = new PlayerVisual();

    public PlayerStats Stats {
        get { return _stats; }
    }

    public PlayerVisual Visual {
        get { return _visual; }
    }
}
