/*
 * Lowers the snail's idle delay by one per move, then switches to MovingState with its moving
 * delay. An explosion or booster goes straight to HidingState. The activation coroutine only plays
 * the idle animation and waits its length, so it drives no state change.
 */
using UnityEngine;
using System.Collections;

namespace Match3Engine.StatebleItem.SnailStates
{
    public class IdleState : IState<Snail>
    {
        int _afterIdleDeley;
        bool _explode;
        Coroutine _localCoroutine;

        public IdleState(int afterIdleDeley)
        {
            _afterIdleDeley = afterIdleDeley;
        }

        public void OnActivate(Snail context)
        {
            _localCoroutine = context.StartCoroutine(PlayIdleAnimation(context));
        }

        public void OnDeactivate(Snail context)
        {
            if (_localCoroutine != null)
                context.StopCoroutine(_localCoroutine);
        }

        /// <summary>
        /// With a delay of 2, the first two moves lower it to 0 and the third switches to
        /// MovingState.
        /// </summary>
        public void FinishMove(Snail context)
        {
            if (_explode)
                context.ChangeState(new HidingState());
            else if (_afterIdleDeley > 0)
                --_afterIdleDeley;
            else
                context.ChangeState(new MovingState(context.afterMovingDelay));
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

        IEnumerator PlayIdleAnimation(Snail context)
        {
            yield return new WaitForSeconds(context.PlayAnimation("SnailIdle"));
        }
    }
}
