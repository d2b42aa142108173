/*
 * Puts a shell on the chip under the snail, or strengthens its existing shell, and plays a tremor.
 * After a number of further moves it switches to IdleState. Explosions only set a flag, which the
 * next FinishMove turns into HidingState.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine.StatebleItem.SnailStates
{
    public class LockingState : IState<Snail>
    {
        int _afterLockingDelay;
        bool _explode;
        Coroutine _localCoroutine;

        public LockingState(int afterLockingDelay)
        {
            _afterLockingDelay = afterLockingDelay;
        }

        public void OnActivate(Snail context)
        {
            _localCoroutine = context.StartCoroutine(DoLockingAnimation(context));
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
            else if (_afterLockingDelay > 0)
                --_afterLockingDelay;
            else
                context.ChangeState(new IdleState(context.afterIdleDelay));
        }

        public bool ProcessExplodeIn(Snail context)
        {
            return _explode = true;
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }

        IEnumerator DoLockingAnimation(Snail context)
        {
            Slot slot = context.GetSlot();
            // Unlocking first restores the chip's own flags. The snapshot taken after SetLocker
            // then holds the originals and not the forced locks.
            context.UnlockSlot(slot);
            context.SetLocker(slot);
            context.LockSlot(slot);
            SlotGravity.Reshading();
            yield return new WaitForSeconds(context.PlayAnimation("SnailTremor") + 0.1f);

            // This call counts as a move, so with a delay of 0 the snail switches to IdleState
            // right after the animation.
            FinishMove(context);
        }
    }
}
