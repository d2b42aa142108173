using Match3Engine.NewFUE;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>Runs a tutorial: the actions of its mechanic, in order.</summary>
    public class FUEController : MonoBehaviour
    {
        /// <summary>The tutorial in progress, or null.</summary>
        public static FUEController fueInProgress;

        public FUEAction action;

        public static void StopTutor()
        {
            if (fueInProgress != null)
                throw new System.NotImplementedException("Tutorials (FUE) on the levels that have one");
        }

        public void StartTutor(string key, FUEMechanic mechanic) { throw new System.NotImplementedException("Tutorials (FUE) on the levels that have one"); }
    }
}
