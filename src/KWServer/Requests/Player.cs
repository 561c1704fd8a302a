namespace KWServer.Requests
{
    /// <summary>
    /// A player as the server knows it.
    /// </summary>
    public class Player
    {
    }
}
