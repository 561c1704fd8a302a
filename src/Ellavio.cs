/*
 * Static shortcuts that pass settings, stored ints and localised strings through to
 * Umbrella.Instance, which builds the framework on its first access.
 */
using KWCore;
using KWGameSettings.GameSettings;

/// <summary>
/// Shortcuts to the Umbrella services.
/// </summary>
public static class Ellavio
{
    public static GameSettings GetGameSettings()
    {
        return Umbrella.Instance.GameSettings.GetGameSettings();
    }

    /// <summary>
    /// A null id reads the bare key; any other id reads key + "_" + id, so the same key under two
    /// ids holds two values.
    /// </summary>
    public static int GetInt(string key, int defaultValue, string id)
    {
        return Umbrella.Instance.Core.GetInt(key, defaultValue, id);
    }

    public static void SetInt(string key, int value, string id)
    {
        Umbrella.Instance.Core.SetInt(key, value, id);
    }

    public static string GetLocalisedText(string key)
    {
        return Umbrella.Instance.Localisation.GetLocalisedString(key);
    }
}
