using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public static class Utils
    {
        /// <summary>The four sides a chip can move to.</summary>
        public static readonly Side[] straightSides = { Side.Top, Side.Bottom, Side.Left, Side.Right };

        /// <summary>Each side with its offset {dx, dy}.</summary>
        public static readonly Dictionary<Side, int[]> DirMap = new Dictionary<Side, int[]>
        {
            { Side.Top, new[] { 0, 1 } },
            { Side.Bottom, new[] { 0, -1 } },
            { Side.Left, new[] { -1, 0 } },
            { Side.Right, new[] { 1, 0 } }
        };

        /// <summary>Waits until the condition has held without a break for the delay.</summary>
        public static IEnumerator WaitFor(Func<bool> condition, float delay)
        {
            while (!condition())
                yield return null;
            if (delay > 0)
                yield return new WaitWhile(condition, delay);
        }

        /// <summary>The name of the clip the animation plays now, or null.</summary>
        public static string GetCurrAnimationName(Animation animation)
        {
            foreach (AnimationState state in animation)
                if (animation.IsPlaying(state.name))
                    return state.name;
            return null;
        }

        /// <summary>A child object with a sprite renderer drawn in the given order.</summary>
        public static SpriteRenderer CreateChildSprite(Transform parent, string name, int sortingOrder)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            var sr = go.AddComponent<SpriteRenderer>();
            sr.sortingOrder = sortingOrder;
            return sr;
        }

        /// <summary>
        /// Keeps waiting until the condition has held for the delay. It starts over each time it ends, so one
        /// instance can be yielded again and again.
        /// </summary>
        public class WaitWhile : CustomYieldInstruction
        {
            private readonly Func<bool> _condition;
            private readonly float _delay;
            private float _since = -1f;

            public WaitWhile(Func<bool> condition, float delay)
            {
                _condition = condition;
                _delay = delay;
            }

            public override bool keepWaiting
            {
                get
                {
                    if (!_condition())
                    {
                        _since = -1f;
                        return true;
                    }
                    if (_since < 0)
                        _since = Time.time;
                    if (Time.time - _since < _delay)
                        return true;
                    _since = -1f;
                    return false;
                }
            }
        }
    }
}
