/// <summary>
/// Camera contract for combat; its one member starts the victory transition.
/// </summary>
public interface ICombatCamera {

    void StartVictoryTransition();
}
