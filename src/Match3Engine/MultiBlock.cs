/*
 * Block spanning width by height slots, anchored at its own slot and extending toward larger x and
 * smaller y. Initialize claims every on-field cell in that area: it saves the slot gravity and the
 * chip's gravity, match, replace and swap locks, then turns gravity off and the locks on. The last
 * crush restores the saved values and destroys the block. Layers are counted by level, which is
 * mirrored only into the anchor's cell of the field block grid.
 */
using UnityEngine;

namespace Match3Engine
{
    public class MultiBlock : Block
    {
        /// <summary>
        /// Prior lock states for one cell, restored on removal.
        /// </summary>
        private struct ChipDefData
        {
            public bool swapChipLock;
            public bool matchChipLock;
            public bool gravityChipLock;
            public bool replaceChipLock;
            public bool gravitySlotLock;
        }
        
        public int width;
        public int height;
        
        /// <summary>
        /// Flattened per cell as x * height + y. For width 2 and height 3, cell (1, 2) is index 5
        /// and covers slot (anchor.x + 1, anchor.y - 2).
        /// </summary>
        private ChipDefData[] _defData;

        public override void Initialize()
        {
            _birth = SessionAssistant.Instance.EventCount;
            // Level must be at least 1; level 2 shows sprites[1].
            _sr.sprite = sprites[level - 1];
            _defData = new ChipDefData[GetArea()];
            SetBlockArea();
        }

        public override void TryCrush(bool force = false)
        {
            // Counts one hit per session event unless forced.
            if (_birth == SessionAssistant.Instance.EventCount && !force) return;
            _birth = SessionAssistant.Instance.EventCount;
            PoolManager.Instance.BlockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            AudioAssistant.Instance.Shot("BlockCrush");
            FieldAssistant.Instance.field.blocks[slot.x, slot.y] = --level;
            if (level == 0)
            {
                // Restores the area before reshading, so shading sees the original gravity.
                ResetBlockArea();
                SlotGravity.Reshading();
                Destroy(gameObject);
                return;
            }
            _animation.Play("Destroy");
            _sr.sprite = sprites[level - 1];
        }
        
        public int GetArea()
        {
            return width * height;
        }

        private void SetBlockArea()
        {
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    Slot s = FieldAssistant.Instance.GetSlot(slot.x + x, slot.y - y);
                    // Cells outside the field are skipped and keep default entries.
                    if (s)
                    {
                        _defData[x * height + y] = new ChipDefData { gravitySlotLock = s.gravity };
                        s.gravity = false;
                        s.SetBlock(this);
                        Chip chip = s.GetChip();
                        if (chip)
                        {
                            _defData[x * height + y].gravityChipLock = chip.lockGravity;
                            _defData[x * height + y].matchChipLock = chip.lockMatch;
                            _defData[x * height + y].replaceChipLock = chip.lockReplace;
                            _defData[x * height + y].swapChipLock = chip.lockSwap;
                            chip.lockGravity = true;
                            chip.lockMatch = true;
                            chip.lockReplace = true;
                            chip.lockSwap = true;
                        }
                    }
                }
            }
        }

        private void ResetBlockArea()
        {
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    var s = FieldAssistant.Instance.GetSlot(slot.x + x, slot.y - y);
                    if (s)
                    {
                        ChipDefData data = _defData[x * height + y];
                        s.gravity = data.gravitySlotLock;
                        s.SetBlock(null);
                        var chip = s.GetChip();
                        if (chip)
                        {
                            chip.lockGravity = data.gravityChipLock;
                            chip.lockMatch = data.matchChipLock;
                            chip.lockReplace = data.replaceChipLock;
                            chip.lockSwap = data.swapChipLock;
                        }
                    }
                }
            }
        }
    }
}
