/// <summary>
/// Holds no data. Dying raises the loss event with a fresh instance.
/// </summary>
public class PlayerLostStageData {
}
