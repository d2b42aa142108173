using System;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>Makes a new chip from ChipSet above its slot, the top of a column, whenever the slot is empty.</summary>
    public class SlotGenerator : MonoBehaviour
    {
        public static event Action<SlotGenerator> OnChipGenerated;

        [NonSerialized] public Slot slot;

        public Chip Generate()
        {
            var field = MonoSingleton<FieldAssistant>.Instance;
            var pos = slot.transform.position + Vector3.up * field.slotOffset;
            int id = ChipSet.GetNewChipId();
            var chip = id == (int)ChipSet.ChipId.ChipIdXmas_Nut ? field.GetNewNut(slot.x, slot.y, pos)
                : id == (int)CollectItemId.Jam ? field.GetNewJuice(slot.x, slot.y, pos) : field.GetNewBerry(slot.x, slot.y, pos, id);
            slot.SetChip(chip);
            if (OnChipGenerated != null)
                OnChipGenerated(this);
            return chip;
        }
    }

    /// <summary>
    /// Chips fall into emptied slots: straight down where the slot above feeds them, else sideways from above;
    /// a portal's output is fed through its input only.
    /// A fallen chip moves to its slot at a fixed speed; while any chip moves the session's gravity counter
    /// holds the board.
    /// </summary>
    public static class SlotGravity
    {
        private const float Speed = 9f;

        private static bool[,] _fed;

        /// <summary>Works out again which slots are fed from above, after a slot's gravity changed.</summary>
        public static void Reshading()
        {
            var field = MonoSingleton<FieldAssistant>.Instance;
            int w = field.FieldWidth, h = field.FieldHeight;
            _fed = new bool[w, h];
            for (int x = 0; x < w; x++)
                for (int y = h - 1; y >= 0; y--)
                {
                    var slot = field.GetSlot(x, y);
                    if (!slot || !slot.gravity)
                        continue;
                    var above = Above(slot);
                    _fed[x, y] = slot.GetComponent<SlotGenerator>() || (slot.GetPortal() && !slot.GetPortal().isInput) || (above && above.gravity && _fed[x, y + 1]);
                }
        }

        private static Slot Above(Slot slot)
        {
            var field = MonoSingleton<FieldAssistant>.Instance;
            return field.field.wallsH[slot.x, slot.y] ? null : slot.topSlot;
        }

        private static bool CanFall(Slot from)
        {
            var chip = from ? from.GetChip() : null;
            return chip && from.gravity && !chip.lockGravity && !chip.destroing && !chip.swapping && !from.waitChip && !from.locked;
        }

        /// <summary>One step: each empty slot, from the bottom up, takes a chip from above or a new one.</summary>
        public static void Step()
        {
            var field = MonoSingleton<FieldAssistant>.Instance;
            var session = MonoSingleton<SessionAssistant>.Instance;
            if (_fed == null || _fed.GetLength(0) != field.FieldWidth || _fed.GetLength(1) != field.FieldHeight)
                Reshading();
            if (session.CanIGravity() && session.isPlaying)
            {
                for (int y = 0; y < field.FieldHeight; y++)
                    for (int x = 0; x < field.FieldWidth; x++)
                    {
                        var slot = field.GetSlot(x, y);
                        if (!slot || !slot.gravity || slot.waitChip || slot.GetChip())
                            continue;
                        var above = Above(slot);
                        if (CanFall(above))
                            Fall(above.GetChip(), slot);
                        else if (slot.GetComponent<SlotGenerator>() && !above)
                            Fall(slot.GetComponent<SlotGenerator>().Generate(), slot);
                        else if (!_fed[x, y])
                            foreach (var side in new[] { x - 1, x + 1 })
                            {
                                var diagonal = field.GetSlot(side, y + 1);
                                var below = diagonal ? field.GetSlot(side, y) : null;
                                if (CanFall(diagonal) && below && below.GetChip())
                                {
                                    Fall(diagonal.GetChip(), slot);
                                    break;
                                }
                            }
                    }
            }
            int moving = 0;
            foreach (var chip in field.allChips.ToArray())
            {
                if (!chip || !chip.move)
                    continue;
                if (!chip.parentSlot)
                {
                    chip.move = false;
                    continue;
                }
                var target = chip.parentSlot.transform.position;
                chip.transform.position = Vector3.MoveTowards(chip.transform.position, target, Speed * Time.deltaTime);
                if (chip.transform.position == target)
                    chip.move = false;
                else
                    moving++;
            }
            session.gravity = moving;
        }

        private static void Fall(Chip chip, Slot to)
        {
            to.SetChip(chip);
            chip.move = true;
            chip.movementID = MonoSingleton<SessionAssistant>.Instance.GetMovementID();
        }
    }
}
