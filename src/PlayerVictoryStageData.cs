/// <summary>
/// Holds no fields; a fresh instance goes with the victory event.
/// </summary>
public class PlayerVictoryStageData {
}
