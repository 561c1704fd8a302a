using System;
using KWCore.Utils;
using UnityEngine;

/// <summary>
/// Renders a world's boss into a texture. The renderer is not rebuilt, so the texture is blank, named for the
/// boss.
/// </summary>
public class PhotoBooth : MonoSingleton<PhotoBooth>
{
    public void TakePhotoForWorld(int world, Action<RenderTexture> callback)
    {
        callback(new RenderTexture(256, 256, 24) { name = BossNames.GetNameForWorld(world) });
    }
}
