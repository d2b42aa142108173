using System;
using System.Collections;
using UnityEngine;

namespace Common
{
    /// <summary>Calls its callback from the next frame on, once a second of game time, until stopped.</summary>
    public class UIUpdater : MonoBehaviour
    {
        public void StartUpdater(Action tick)
        {
            StopUpdater();
            StartCoroutine(Tick(tick));
        }

        private IEnumerator Tick(Action tick)
        {
            yield return null;
            while (true)
            {
                tick();
                yield return new WaitForSeconds(1f);
            }
        }

        public void StopUpdater()
        {
            StopAllCoroutines();
        }
    }
}
