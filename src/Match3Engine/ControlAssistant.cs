/*
 * Each frame, while input is unlocked, Update follows one press at a time: the press records the
 * slot under the pointer, and a drag past half a slot along its stronger axis asks
 * AnimationAssistant to swap with that neighbour, at most once per press. On release, the end
 * event gets the slot under the pointer. Choosing the Hammer booster blocks swaps until UnlockSwap
 * is called.
 */
using System;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Turns the player's touches on the board into slot presses, taps and swaps: a press on a slot dragged
    /// half a slot toward a neighbour swaps the two chips; a press released on the same slot selects it.
    /// </summary>
    public class ControlAssistant : MonoSingleton<ControlAssistant>
    {
        public event Action<Slot> OnPressStartSlot;
        public event Action<Slot> OnPressEndSlot;
        public event Action<Slot> OnSelectSlot;

        /// <summary>
        /// Input starts locked, so nothing is read until UnlockInput is called.
        /// </summary>
        public bool InputLocked { get; private set; } = true;

        private Slot _pressed;
        private bool _dragged;
        private bool _swapLocked;

        public void LockInput()
        {
            InputLocked = true;
        }

        public void UnlockInput()
        {
            InputLocked = false;
        }

        /// <summary>Lets presses swap again once a booster that took the press is done.</summary>
        public void UnlockSwap()
        {
            _swapLocked = false;
        }

        private Vector3 Pointer()
        {
            var p = MonoSingleton<FieldCamera>.Instance.camera.ScreenToWorldPoint(Input.mousePosition);
            return new Vector3(p.x, p.y, 0);
        }

        /// <summary>
        /// Returns the first slot whose square of side slotOffset around its centre holds the
        /// point, or null off the board; with slotOffset 1, a point 0.4 right of a centre is
        /// inside.
        /// </summary>
        private static Slot SlotAt(Vector3 world)
        {
            var field = MonoSingleton<FieldAssistant>.Instance;
            float half = field.slotOffset / 2f;
            foreach (var slot in field.allSlots)
            {
                var d = world - slot.transform.position;
                if (Mathf.Abs(d.x) <= half && Mathf.Abs(d.y) <= half)
                    return slot;
            }
            return null;
        }

        private void Update()
        {
            if (InputLocked)
            {
                // Dropping the press means a release after unlocking fires no end or select event
                // for a press made while locked.
                _pressed = null;
                return;
            }
            if (Input.GetMouseButtonDown(0))
            {
                _pressed = SlotAt(Pointer());
                _dragged = false;
                // With |=, the lock outlives the press and even the Hammer's deselection; only
                // UnlockSwap clears it.
                _swapLocked |= MonoSingleton<GameController>.Instance.IsBoosterSelected(BoosterType.Hammer);
                if (_pressed && OnPressStartSlot != null)
                    OnPressStartSlot(_pressed);
            }
            else if (Input.GetMouseButton(0) && _pressed && !_dragged)
            {
                var d = Pointer() - _pressed.transform.position;
                float half = MonoSingleton<FieldAssistant>.Instance.slotOffset / 2f;
                // With slotOffset 1 and d = (0.6, 0.2), 0.6 > 0.5 and x dominates with a positive
                // sign, so the side is Right; when |x| equals |y|, the vertical side is chosen.
                if (Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y)) > half)
                {
                    // Set even when no swap follows, so this press can neither swap later nor
                    // count as a select.
                    _dragged = true;
                    var side = Mathf.Abs(d.x) > Mathf.Abs(d.y) ? (d.x > 0 ? Side.Right : Side.Left) : (d.y > 0 ? Side.Top : Side.Bottom);
                    var other = _pressed[side];
                    if (!_swapLocked && other && _pressed.GetChip() && other.GetChip())
                        MonoSingleton<AnimationAssistant>.Instance.SwapTwoItem(_pressed.GetChip(), other.GetChip(), side);
                }
            }
            if (Input.GetMouseButtonUp(0) && _pressed)
            {
                var released = SlotAt(Pointer());
                // Fires even when released is null, off the board.
                if (OnPressEndSlot != null)
                    OnPressEndSlot(released);
                if (!_dragged && released == _pressed && OnSelectSlot != null)
                    OnSelectSlot(released);
                _pressed = null;
            }
        }
    }
}
