using System;
using KWCore.Utils;
using UnityEngine;

/// <summary>
/// The cosmetics of the settings, unlocked in their order; the first is owned and equipped from the start.
/// </summary>
public class ProjectCosmetics : MonoSingleton<ProjectCosmetics>
{
    private const string KEY_UNLOCKED = "cosmetics_unlocked";
    private const string KEY_EQUIPPED = "cosmetic_equipped";

    public ProjectCosmeticScriptable GetEquippedCosmetic()
    {
        return Ellavio.GetGameSettings().cosmetics[Ellavio.GetInt(KEY_EQUIPPED, 0, null)];
    }

    /// <summary>
    /// Unlocks and equips the next locked cosmetic when the gems reach it, then calls back.
    /// </summary>
    public void TryGetNextUnlock(int gems, Action callback)
    {
        ProjectCosmeticScriptable[] cosmetics = Ellavio.GetGameSettings().cosmetics;
        int unlocked = Ellavio.GetInt(KEY_UNLOCKED, 1, null);
        if (unlocked < cosmetics.Length && gems >= cosmetics[unlocked].gemsToUnlock)
        {
            Ellavio.SetInt(KEY_UNLOCKED, unlocked + 1, null);
            Ellavio.SetInt(KEY_EQUIPPED, unlocked, null);
            Debug.Log("Cosmetic unlocked: " + cosmetics[unlocked].clientID);
        }

        callback();
    }
}
