/*
 * Each effect is a new empty GameObject, named after its effect kind and direction or potion type.
 * It is parented to a spawner transform that combat code assigns through the setters, and a
 * coroutine destroys it after _effectLifetime seconds. If no spawner has been set, the effect is
 * created at the scene root.
 */
using System.Collections;
using UnityEngine;

/// <summary>Spawns the combat's short-lived effects at the player's spawner nodes.</summary>
public class GeneralEffectsController : MonoBehaviour, IGeneralEffectsController {

    public float _effectLifetime = 0.5f;

    private Transform _playerSparkSpawner;
    private Transform _playerParrySpawner;
    private Transform _playerBloodSpawner;
    private Transform _potionSpawnUp;
    private Transform _potionSpawnDown;

    public Transform PlayerSparkSpawner {
        set { _playerSparkSpawner = value; }
    }

    public Transform PlayerParrySpawner {
        set { _playerParrySpawner = value; }
    }

    public Transform PlayerBloodSpawner {
        set { _playerBloodSpawner = value; }
    }

    public Transform PotionSpawnUp {
        set { _potionSpawnUp = value; }
    }

    public Transform PotionSpawnDown {
        set { _potionSpawnDown = value; }
    }

    public void SparkOnPlayer(int index, CombatEnums.Direction direction) {
        // The name is built from the enum's name; Direction.Left gives "SparkLeft".
        Spawn("Spark" + direction, _playerSparkSpawner);
    }

    public void Damage(CombatEnums.Direction direction) {
        if (SettingsManager.Instance.ViolenceEnabled) {
            Spawn("Blood" + direction, _playerBloodSpawner);
        }
    }

    public void SpawnPotionEffect(PlayerPotionSystem.PotionTypes type) {
        // Two effects per potion, one at each spawner, named after the potion type followed by
        // "Up" or "Down".
        Spawn(type + "Up", _potionSpawnUp);
        Spawn(type + "Down", _potionSpawnDown);
    }

    private void Spawn(string effectName, Transform spawner) {
        GameObject effect = new GameObject(effectName);
        effect.transform.parent = spawner;
        StartCoroutine(Expire(effect));
    }

    private IEnumerator Expire(GameObject effect) {
        // WaitForSeconds runs on scaled time, so a zero timeScale keeps effects alive until time
        // resumes.
        yield return new WaitForSeconds(_effectLifetime);
        Destroy(effect);
    }
}
