using System;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>Plays the moves of chips: swaps, collapses into specials, flights and explosions.</summary>
    public class AnimationAssistant : MonoSingleton<AnimationAssistant>
    {
        private const string Moves = "Playing moves";

        /// <summary>Lets the next swap go through without a match.</summary>
        [NonSerialized] public bool forceSwap;

        public void SwapTwoItem(Chip a, Chip b, Side side) { throw new NotImplementedException(Moves); }
        public void CollapseChipsToBomb(int bombKind, int x, int y, List<Chip> bonusChips, List<Chip> matchChips, SessionAssistant.Solution solution) { throw new NotImplementedException(Moves); }
        public void SwapTwoItemNowForShuffle(Chip a, Chip b) { throw new NotImplementedException(Moves); }
        public void MoveItemNowForShuffle(Chip chip, SlotForChip target) { throw new NotImplementedException(Moves); }
        public void Explode(Vector3 center, float radius, float force, float time) { throw new NotImplementedException(Moves); }
        public float NewRainbowFlyTo(Transform item, Vector3 target, Vector3 dir, float a, float b, float c, float d, int order) { throw new NotImplementedException(Moves); }
        public float CollectElemFlyTo(Transform item, Vector3 target, Vector3 offset, float a, float b, float c, float d, bool e = true, float f = 1f) { throw new NotImplementedException(Moves); }
    }
}
