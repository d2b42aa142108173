/*
 * Plays the hide animation once on activation and then goes to SleepingState with the snail's
 * sleep count. While the animation runs, FinishMove calls from the move loop are ignored. The
 * coroutine calls FinishMove itself after the clip length plus 0.1 seconds, so the switch happens
 * when the animation ends.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine.StatebleItem.SnailStates
{
    public sealed class HidingState : IState<Snail>
    {
        bool _hide;
        bool _animating;
        bool _explode;
        Coroutine _localCoroutine;

        public HidingState()
        {
            _hide = false;
            _animating = false;
        }

        public void OnActivate(Snail context)
        {
            if (!_hide)
            {
                _hide = true;
                _localCoroutine = context.StartCoroutine(DoHidingAnimate(context));
            }
        }

        public void OnDeactivate(Snail context)
        {
            if (_localCoroutine != null)
                context.StopCoroutine(_localCoroutine);
        }

        public void FinishMove(Snail context)
        {
            if (!_animating)
                context.ChangeState(new SleepingState(context.sleepMoves));
        }

        /// <summary>
        /// Explosions and boosters have no effect while the snail is hiding, but they still report
        /// as handled.
        /// </summary>
        public bool ProcessExplodeIn(Snail context)
        {
            return true;
        }

        IEnumerator DoHidingAnimate(Snail context)
        {
            _animating = true;
            yield return new WaitForSeconds(context.PlayAnimation("SnailHide") + 0.1f);
            _animating = false;

            FinishMove(context);
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }
    }
}
