using UnityEngine;

namespace Match3Engine
{
    /// <summary>The chip holder of a Slot, on the same object.</summary>
    public class SlotForChip : MonoBehaviour
    {
        [System.NonSerialized] public Slot slot;
        [System.NonSerialized] public Chip chip;

        public Chip GetChip()
        {
            return chip ? chip : null;
        }

        /// <summary>Binds the chip to this slot, and unbinds it from the slot it was in. The chip is not moved.</summary>
        public void SetChip(Chip c)
        {
            if (c && c.parentSlot && c.parentSlot != this)
            {
                if (c.parentSlot.chip == c)
                    c.parentSlot.chip = null;
                c.prevSlot = c.parentSlot.slot;
            }
            if (chip && chip != c && chip.parentSlot == this)
            {
                chip.parentSlot = null;
                chip.prevSlot = slot;
            }
            chip = c;
            if (c)
                c.parentSlot = this;
        }
        /// <summary>
        /// The runs of the chip's id through this slot: null when neither row nor column makes three, else
        /// the run lengths each side, the chips counted and their potencial (a run of n over three adds 3 per
        /// extra chip, so four give 7).
        /// </summary>
        public SessionAssistant.Solution MatchAnaliz()
        {
            var c = GetChip();
            if (!c || !c.IsMatcheble())
                return null;
            var s = new SessionAssistant.Solution { id = c.id, x = slot.x, y = slot.y };
            s.posH = Run(c, 1, 0);
            s.negH = Run(c, -1, 0);
            s.posV = Run(c, 0, 1);
            s.negV = Run(c, 0, -1);
            s.h = s.posH + s.negH >= 2;
            s.v = s.posV + s.negV >= 2;
            if (!s.h && !s.v)
                return null;
            if (!s.h)
                s.posH = s.negH = 0;
            if (!s.v)
                s.posV = s.negV = 0;
            s.count = 1 + s.posH + s.negH + s.posV + s.negV;
            s.potencial = s.count + 3 * (s.count - 3);
            return s;
        }

        private int Run(Chip c, int dx, int dy)
        {
            int n = 0;
            for (var next = MonoSingleton<FieldAssistant>.Instance.GetSlot(slot.x + dx, slot.y + dy); next; next = MonoSingleton<FieldAssistant>.Instance.GetSlot(next.x + dx, next.y + dy))
            {
                var other = next.GetChip();
                if (!other || other.id != c.id || !other.IsMatcheble())
                    break;
                n++;
            }
            return n;
        }
    }
}
