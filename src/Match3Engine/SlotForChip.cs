using UnityEngine;

namespace Match3Engine
{
    /// <summary>The chip holder of a Slot, on the same object.</summary>
    public class SlotForChip : MonoBehaviour
    {
        [System.NonSerialized] public Slot slot;
        [System.NonSerialized] public Chip chip;

        public Chip GetChip() { return chip; }
        public void SetChip(Chip c) { throw new System.NotImplementedException("The start, and a level's board is built"); }
        public SessionAssistant.Solution MatchAnaliz() { throw new System.NotImplementedException("Playing moves"); }
    }
}
