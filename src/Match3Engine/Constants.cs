using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public static class Constants
    {
        public static readonly Color TRANSPARENT_COLOR = new Color(1, 1, 1, 0);

        /// <summary>The sounds of bomb blasts by radius.</summary>
        public static readonly string[] BombCrushSounds = { "BombCrush0", "BombCrush1", "BombCrush2", "BombCrush3", "BombCrush4" };

        /// <summary>Coins a special pays when it goes off after the level is won, by chip id.</summary>
        public static readonly Dictionary<int, int> CoinsForBomb = new Dictionary<int, int>();

        /// <summary>The localization keys of the goals, by chip id.</summary>
        public static readonly Dictionary<int, string> COLLECT_CHIP_LOC = new Dictionary<int, string>
        {
            { 0, "CollectRed" }, { 1, "CollectOrange" }, { 2, "CollectYellow" }, { 3, "CollectGreen" }, { 4, "CollectBlue" },
            { 5, "CollectViolet" }, { 6, "CollectNut" }, { 12, "CollectCoins" }, { 13, "CollectLadybug" }, { 16, "ClearHoney" },
            { 17, "CollectColorBlock" }, { 30, "CollectClover" }, { 31, "CollectEnergotank" },
            { 40, "CollectRedStar" }, { 41, "CollectOrangeStar" }, { 42, "CollectYellowStar" }, { 43, "CollectGreenStar" },
            { 44, "CollectBlueStar" }, { 45, "CollectVioletStar" }, { 47, "CollectStar" }
        };
    }
}
