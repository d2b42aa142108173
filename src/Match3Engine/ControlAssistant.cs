using System;

namespace Match3Engine
{
    /// <summary>Turns the player's touches on the board into slot presses, selections and swaps.</summary>
    public class ControlAssistant : MonoSingleton<ControlAssistant>
    {
        public event Action<Slot> OnPressStartSlot;
        public event Action<Slot> OnPressEndSlot;
        public event Action<Slot> OnSelectSlot;

        public bool InputLocked { get; private set; } = true;

        public void LockInput() { InputLocked = true; }
        public void UnlockInput() { InputLocked = false; }
        public void UnlockSwap() { throw new NotImplementedException("Playing moves"); }
    }
}
