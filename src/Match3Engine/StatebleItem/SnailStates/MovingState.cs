/*
 * Moves the snail one cell to a random free neighbour, then counts moves until it switches to
 * LockingState. The activation coroutine picks the target, animates the walk and moves the lock
 * and ownership from the old slot to the new one. It then calls FinishMove once itself. If no
 * neighbour qualifies, the snail is flagged as unable to move, and the next FinishMove sends it to
 * HidingState, as an explosion does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine.StatebleItem.SnailStates
{
    public class MovingState : IState<Snail>
    {
        /// <summary>
        /// Reused buffer of candidate neighbours, cleared before each search.
        /// </summary>
        List<Slot> _targets;
        bool _explode;
        bool _cantMove;
        int _afterMovingDeley;
        Coroutine _localCoroutine;

        public MovingState(int afterMovingDeley)
        {
            _targets = new List<Slot>();
            _explode = false;
            _cantMove = false;
            _afterMovingDeley = afterMovingDeley;
        }

        public void OnActivate(Snail context)
        {
            _localCoroutine = context.StartCoroutine(DoMovingAnimation(context));
        }

        public void OnDeactivate(Snail context)
        {
            if (_localCoroutine != null)
                context.StopCoroutine(_localCoroutine);
        }

        public void FinishMove(Snail context)
        {
            if (_explode)
                context.ChangeState(new HidingState());
            else if (_cantMove)
                context.ChangeState(new HidingState());
            else if (_afterMovingDeley > 0)
                --_afterMovingDeley;
            else
                context.ChangeState(new LockingState(context.afterLockingDelay));
        }

        public bool ProcessExplodeIn(Snail context)
        {
            return _explode = true;
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }

        private Slot GetTargetSlot(Slot currentSlot)
        {
            SetAroundSlots(currentSlot, ref _targets);
            Slot targetSlot;
            if (_targets.Count > 0)
            {
                // Picks uniformly among qualifying neighbours. Random.Range with int bounds
                // excludes the upper bound, so every index is valid.
                int targetIndex = Random.Range(0, _targets.Count);
                targetSlot = _targets[targetIndex];
            }
            else targetSlot = null;
            return targetSlot;
        }

        private void SetAroundSlots(Slot currentSlot, ref List<Slot> slots)
        {
            slots.Clear();

            // Neighbours are tested in left, top, right, bottom order. A missing neighbour is null
            // and is rejected.
            if (TargetSlot(currentSlot.leftSlot))
                slots.Add(currentSlot.leftSlot);
            if (TargetSlot(currentSlot.topSlot))
                slots.Add(currentSlot.topSlot);
            if (TargetSlot(currentSlot.rightSlot))
                slots.Add(currentSlot.rightSlot);
            if (TargetSlot(currentSlot.bottomSlot))
                slots.Add(currentSlot.bottomSlot);
        }

        private bool TargetSlot(Slot slot)
        {
            // A target must hold a chip and have no block. Its chip must carry no shell or a shell
            // with power below 3. The cell must have no honey or transporter and hold no snail.
            return slot != null
                 && slot.GetChip() != null
                 && slot.GetBlock() == null
                 && ((slot.GetChip().shell && slot.GetChip().shell.power < 3)
                    || slot.GetChip().shell == null)
                 && FieldAssistant.Instance.field.honey[slot.x, slot.y] <= 0
                 && FieldAssistant.Instance.field.transporters[slot.x, slot.y] <= 0
                 && !Snail.slotsWithSnails.Contains(slot);
        }

        IEnumerator DoMovingAnimation(Snail context)
        {
            // Raised for the whole routine and lowered at its end, including when no target is
            // found.
            SessionAssistant.Instance.Matching(1);

            Slot targetSlot = GetTargetSlot(context.GetSlot());
            if (targetSlot != null)
            {
                // Ownership moves to the target before walking, so another snail cannot pick the
                // same cell meanwhile.
                Snail.slotsWithSnails.Remove(context.GetSlot());
                Snail.slotsWithSnails.Add(targetSlot);
                context.PlayAnimation("SnailMove");
                yield return MoveTo(context.transform, targetSlot.transform.position, context.movingSpeed);
                context.StopAnimation("SnailMove");

                // The old slot is released and its saved flags restored before the target is
                // locked, because the lock snapshot covers only one slot at a time.
                context.GetSlot().SetSnail(null);
                context.UnlockSlot(context.GetSlot());
                context.LockSlot(targetSlot);
                context.SetSlot(targetSlot);
                targetSlot.SetSnail(context);
                SlotGravity.Reshading();

                context.PlayAnimation("SnailIdle");

                // Counts as a move, so with a delay of 0 the snail goes to LockingState right
                // after arriving.
                FinishMove(context);
            }
            else
                _cantMove = true;

            SessionAssistant.Instance.Matching(-1);
        }
        
        IEnumerator MoveTo(Transform snail, Vector3 position, float speed)
        {
            // MoveTowards never overshoots and lands exactly on the target, so the equality check
            // ends the loop. Speed is in units per second.
            while (snail.position != position)
            {
                snail.position = Vector3.MoveTowards(snail.position, position, speed * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
        }

    }
}
