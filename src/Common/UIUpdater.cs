using System;
using UnityEngine;

namespace Common
{
    /// <summary>Calls its callback once a second of game time while it runs.</summary>
    public class UIUpdater : MonoBehaviour
    {
        public void StartUpdater(Action tick) { throw new NotImplementedException("Daily challenges and endless play"); }
        public void StopUpdater() { throw new NotImplementedException("Daily challenges and endless play"); }
    }
}
