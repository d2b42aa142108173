using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// One cell of the board. It holds the chip (through its SlotForChip) and the items laid on the cell, and
    /// hands each hit to them. y grows upward.
    /// </summary>
    public class Slot : MonoBehaviour
    {
        public int x, y;
        public bool gravity = true;
        public bool locked;
        public bool waitChip;
        public Slot topSlot, bottomSlot, leftSlot, rightSlot;

        public Slot this[Side side]
        {
            get
            {
                switch (side)
                {
                    case Side.Top: return topSlot;
                    case Side.Bottom: return bottomSlot;
                    case Side.Left: return leftSlot;
                    case Side.Right: return rightSlot;
                    default: return null;
                }
            }
        }

        private SlotForChip _slotForChip;

        private SlotForChip SlotForChip
        {
            get { return _slotForChip ? _slotForChip : (_slotForChip = GetComponent<SlotForChip>()); }
        }

        public Chip GetChip()
        {
            return SlotForChip.GetChip();
        }

        public void SetChip(Chip chip)
        {
            SlotForChip.SetChip(chip);
        }

        private Block _block;
        private Honey _honey;
        private Lock _lock;
        private Snail _snail;
        private ColorBottle _colorBottle;

        public Block GetBlock()
        {
            return _block ? _block : null;
        }

        public void SetBlock(Block block)
        {
            _block = block;
        }

        public Honey GetHoney()
        {
            return _honey ? _honey : null;
        }

        public void SetHoney(Honey honey)
        {
            _honey = honey;
        }

        public Lock GetLock()
        {
            return _lock ? _lock : null;
        }

        public void SetLock(Lock l)
        {
            _lock = l;
        }

        public Snail GetSnail()
        {
            return _snail ? _snail : null;
        }

        public void SetSnail(Snail snail)
        {
            _snail = snail;
        }

        public ColorBottle GetColorBottle()
        {
            return _colorBottle ? _colorBottle : null;
        }

        public void SetColorBottle(ColorBottle bottle)
        {
            _colorBottle = bottle;
        }

        /// <summary>The items laid on the cell that are not handed over: they sit on the slot's object.</summary>
        public Jelly GetJelly()
        {
            return GetComponentInChildren<Jelly>();
        }

        public Portal GetPortal()
        {
            return GetComponentInChildren<Portal>();
        }

        public Obstacle GetObstacle()
        {
            return GetComponentInChildren<Obstacle>();
        }

        public Collector GetCollector()
        {
            return GetComponentInChildren<Collector>();
        }

        public Transporter GetTransporter()
        {
            return GetComponentInChildren<Transporter>();
        }

        /// <summary>
        /// A match in this slot: the chain, block or shell over the chip takes it instead, jelly under the chip
        /// cracks, else the chip is destroyed; with matchNear the slots beside are told.
        /// </summary>
        public void ProcessMatch(bool matchIn = true, bool matchNear = true, SessionAssistant.Solution solution = null)
        {
            var chip = GetChip();
            int id = chip ? chip.id : solution != null ? solution.id : -1;
            if (matchIn)
            {
                bool taken = GetLock() ? GetLock().ProcessMatchIn() : GetBlock() ? GetBlock().ProcessMatchIn() : chip && chip.shell && chip.shell.ProcessMatchIn();
                if (GetJelly())
                    GetJelly().ProcessMatchIn();
                if (!taken && chip)
                    chip.DestroyChip();
            }
            if (!matchNear)
                return;
            foreach (var side in Utils.straightSides)
                if (this[side])
                    this[side].ProcessMatchNear(id, solution);
        }

        /// <summary>A match happened beside this slot: its items and its chip are told.</summary>
        public void ProcessMatchNear(int id, SessionAssistant.Solution solution = null)
        {
            var block = GetBlock();
            if (block is BasketPart && solution != null)
                ((BasketPart)block).MatchNear(solution);
            else if (block)
                block.ProcessMatchNear(id);
            if (GetHoney())
                GetHoney().ProcessMatchNear(id);
            if (GetLock())
                GetLock().ProcessMatchNear(id);
            var chip = GetChip();
            if (chip && chip.shell)
                chip.shell.ProcessMatchNear(id);
            else if (chip && chip.onMatchNear != null)
                chip.onMatchNear(id);
            else if (chip && chip.friable && !GetLock() && !GetBlock() && !GetHoney())
                chip.DestroyChip();
        }

        /// <summary>
        /// An explosion reaches this slot: a snail, a chain, honey, a block or a shell takes it; jelly under the
        /// chip cracks; else the chip is destroyed and a special set off.
        /// </summary>
        public void ProcessExplode()
        {
            if (GetSnail() && GetSnail().ProcessExplodeIn())
                return;
            var chip = GetChip();
            bool taken = GetLock() ? GetLock().ProcessExplodeIn() : GetHoney() ? GetHoney().ProcessExplodeIn()
                : GetBlock() ? GetBlock().ProcessExplodeIn() : chip && chip.shell && chip.shell.ProcessExplodeIn();
            if (GetJelly())
                taken |= GetJelly().ProcessExplodeIn();
            if (taken || !chip)
                return;
            if (chip.powerup != Chip.PowerupType.None)
                chip.isExplodeAnotherBomb = true;
            chip.DestroyChip();
        }

        /// <summary>A clear sweeps this slot: every layer goes and its chip is cleared past its locks.</summary>
        public void ProcessClear()
        {
            if (GetLock())
                GetLock().ProcessClear();
            if (GetHoney())
                GetHoney().ProcessClear();
            if (GetBlock())
                GetBlock().ProcessClear();
            if (GetJelly())
                GetJelly().ProcessClear();
            var chip = GetChip();
            if (chip && chip.shell)
                chip.shell.ProcessClear();
            else if (chip && !GetBlock() && !GetLock() && !GetHoney())
                chip.ClearChip();
        }

        /// <summary>A booster hits this slot: a snail takes it, else it hits as an explosion does; true when it took effect.</summary>
        public bool ProcessBooster(BoosterType booster)
        {
            if (GetSnail() && GetSnail().ProcessBooster(booster))
                return true;
            var chip = GetChip();
            if (!GetLock() && !GetHoney() && !GetBlock() && !GetJelly() && (!chip || chip.destroing))
                return false;
            ProcessExplode();
            return true;
        }
    }

    public enum Side { Null, Top, Bottom, Left, Right }
}
