using System;

namespace Match3Engine
{
    /// <summary>Turns the player's touches on the board into slot presses, selections and swaps.</summary>
    public class ControlAssistant : MonoSingleton<ControlAssistant>
    {
        public event Action<Slot> OnPressStartSlot;
        public event Action<Slot> OnPressEndSlot;
        public event Action<Slot> OnSelectSlot;

        public void LockInput() { throw new NotImplementedException("Playing moves"); }
        public void UnlockInput() { throw new NotImplementedException("Playing moves"); }
        public void UnlockSwap() { throw new NotImplementedException("Playing moves"); }
    }
}
