namespace KWCore.Utils
{
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour.
    /// </summary>
    public class CoroutineHelper : MonoSingleton<CoroutineHelper>
    {
    }
}
