using KWCore.Utils;

/// <summary>
/// Holds the game state; play runs only in STATE_PLAY.
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
    public GameStates GameState { get; set; }
}
