/*
 * Effects contract: write-only spawner transforms that place the effects, and calls that spawn
 * sparks, blood or potion effects.
 */
using UnityEngine;

public interface IGeneralEffectsController {

    Transform PlayerSparkSpawner { set; }
    Transform PlayerParrySpawner { set; }
    Transform PlayerBloodSpawner { set; }
    Transform PotionSpawnUp { set; }
    Transform PotionSpawnDown { set; }

    void SparkOnPlayer(int index, CombatEnums.Direction direction);
    void Damage(CombatEnums.Direction direction);
    void SpawnPotionEffect(PlayerPotionSystem.PotionTypes type);
}
