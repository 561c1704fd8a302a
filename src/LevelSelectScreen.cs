/*
 * Declares a screen type that adds nothing to the base Screen class.
 */
using KWCore;
using KWCore.UI;
using KWCore.Utils;
using UnityEngine;
using UnityEngine.UI;

using KWGameSettings.GameSettings;

public class LevelSelectScreen : KWCore.UI.Screen
{
}
