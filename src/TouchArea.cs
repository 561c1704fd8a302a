using UnityEngine;

/// <summary>
/// An area of the screen that takes the player's presses.
/// </summary>
public class TouchArea : MonoBehaviour
{
    public enum PressType
    {
        PRESS_TYPE_PLAYER
    }

    public delegate void PressEvent(PressType press);

    public static event PressEvent Input;

    [SerializeField] private PressType m_pressType = PressType.PRESS_TYPE_PLAYER;

    /// <summary>
    /// Pointer handler: a press on this area.
    /// </summary>
    public void OnPointerDown()
    {
        Input?.Invoke(m_pressType);
    }
}
