using System;

/// <summary>
/// A cosmetic and the gems that unlock it.
/// </summary>
[Serializable]
public class ProjectCosmeticScriptable
{
    public string clientID;
    public int gemsToUnlock;
}
