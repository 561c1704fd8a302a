/// <summary>
/// The game phases that GameManager's GameState property can hold.
/// </summary>
public enum GameStates
{
    STATE_MENU,
    STATE_PLAY,
    INBETWEEN_STAGES
}
