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

        private SlotForChip SlotForChip { get { return _slotForChip ? _slotForChip : (_slotForChip = GetComponent<SlotForChip>()); } }

        public Chip GetChip() { return SlotForChip.GetChip(); }
        public void SetChip(Chip chip) { SlotForChip.SetChip(chip); }
        public Block GetBlock() { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public void SetBlock(Block block) { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public Jelly GetJelly() { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public Honey GetHoney() { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public void SetHoney(Honey honey) { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public Lock GetLock() { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public void SetLock(Lock l) { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public Snail GetSnail() { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public void SetSnail(Snail snail) { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public Portal GetPortal() { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public Obstacle GetObstacle() { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public Transporter GetTransporter() { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public Collector GetCollector() { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public ColorBottle GetColorBottle() { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public void SetColorBottle(ColorBottle bottle) { throw new System.NotImplementedException("Board items and creatures react to play"); }
        public void ProcessMatch(bool a = true, bool b = true, SessionAssistant.Solution solution = null) { throw new System.NotImplementedException("Playing moves"); }
        public void ProcessExplode() { throw new System.NotImplementedException("Playing moves"); }
        public void ProcessClear() { throw new System.NotImplementedException("Playing moves"); }
        public bool ProcessBooster(BoosterType booster) { throw new System.NotImplementedException("Playing moves"); }
    }

    public enum Side { Null, Top, Bottom, Left, Right }
}
