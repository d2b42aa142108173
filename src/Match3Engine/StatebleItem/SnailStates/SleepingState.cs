/*
 * Keeps the snail hidden for a number of moves, then moves it to ShowingState once there is a
 * neighbour it could move to. An explosion or booster while sleeping removes the snail. It
 * releases the slot, restores the saved flags and destroys the game object, whose OnDestroy then
 * collects the shell. Among the snail states, only this one destroys the snail.
 */
using UnityEngine;

namespace Match3Engine.StatebleItem.SnailStates
{
    public class SleepingState : IState<Snail>
    {
        int _sleepingMoves;
        bool _explode;

        public SleepingState(int sleepMoves)
        {
            _sleepingMoves = sleepMoves;
            _explode = false;
        }

        public void OnActivate(Snail context)
        {
        }

        public void OnDeactivate(Snail context)
        {
        }

        public void FinishMove(Snail context)
        {
            if (_explode)
            {
                var slot = context.GetSlot();
                Snail.slotsWithSnails.Remove(slot);
                slot.SetSnail(null);
                context.UnlockSlot(slot);
                SlotGravity.Reshading();
                GameObject.Destroy(context.gameObject);
            }
            else if (_sleepingMoves > 0)
                --_sleepingMoves;
            else if (CanMove(context))
                context.ChangeState(new ShowingState());
        }

        private bool CanMove(Snail context)
        {
            Slot currentSlot = context.GetSlot();

            if (TargetSlot(currentSlot.leftSlot)) return true;
            if (TargetSlot(currentSlot.topSlot)) return true;
            if (TargetSlot(currentSlot.rightSlot)) return true;
            if (TargetSlot(currentSlot.bottomSlot)) return true;
            return false;
        }

        private bool TargetSlot(Slot slot)
        {
            // The same test MovingState uses when picking a target, so the snail wakes only when
            // it can step somewhere.
            return slot != null
                 && slot.GetChip() != null
                 && slot.GetBlock() == null
                 && ((slot.GetChip().shell && slot.GetChip().shell.power < 3)
                    || slot.GetChip().shell == null)
                 && FieldAssistant.Instance.field.honey[slot.x, slot.y] <= 0
                 && FieldAssistant.Instance.field.transporters[slot.x, slot.y] <= 0
                 && !Snail.slotsWithSnails.Contains(slot);
        }

        public bool ProcessExplodeIn(Snail context)
        {
            _explode = true;
            FinishMove(context);
            return true;
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }
    }
}
