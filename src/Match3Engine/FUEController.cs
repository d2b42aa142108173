using System.Collections;
using Match3Engine.NewFUE;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Runs a tutorial: its animation window shows over the board while the actions of its mechanic run in
    /// order, each until it is done.
    /// </summary>
    public class FUEController : MonoBehaviour
    {
        /// <summary>The tutorial in progress, or null.</summary>
        public static FUEController fueInProgress;

        public FUEAction action;
        public string Key { get; private set; }

        public static void StopTutor()
        {
            if (fueInProgress == null)
                return;
            if (fueInProgress)
                fueInProgress.StopAllCoroutines();
            fueInProgress = null;
            UIMainController.Instance.GetWindow("Match3FUEAnimationPopUp").CloseWindow();
        }

        public void StartTutor(string key, FUEMechanic mechanic)
        {
            StopTutor();
            Key = key;
            fueInProgress = this;
            StartCoroutine(TutorRoutine(mechanic));
        }

        private IEnumerator TutorRoutine(FUEMechanic mechanic)
        {
            UIMainController.Instance.GetWindow("Match3FUEAnimationPopUp").OpenWindow();
            foreach (var step in mechanic.actions)
            {
                action = step;
                step.Begin();
                while (!step.IsDone())
                    yield return null;
            }
            UIMainController.Instance.GetWindow("Match3FUEAnimationPopUp").CloseWindow();
            action = null;
            fueInProgress = null;
        }
    }
}
