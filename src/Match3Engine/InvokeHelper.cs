/*
 * Runs an action after a delay of scaled game time: each call starts a coroutine on the
 * InvokeRunner singleton, which waits, then calls the action.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>Calls an action after a delay of game time.</summary>
    public static class InvokeHelper
    {
        public static void Invoke(Action action, float delay)
        {
            MonoSingleton<InvokeRunner>.Instance.StartCoroutine(Later(action, delay));
        }

        public static void Invoke<T>(Action<T> action, T arg, float delay)
        {
            // The argument is captured now, at the call, not when the delay ends.
            Invoke(() => action(arg), delay);
        }

        private static IEnumerator Later(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action();
        }
    }

    /// <summary>Runs InvokeHelper's waits.</summary>
    public class InvokeRunner : MonoSingleton<InvokeRunner>
    {
    }
}
