/*
 * Tracks whether the board is shown or hidden and times each change as a half-second move;
 * IsFieldShown and IsFieldHided become true only once that move is over.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>The camera over the board. It moves onto the board to show it and away to hide it.</summary>
    public class FieldCamera : MonoSingleton<FieldCamera>
    {
        private const float MoveTime = 0.5f;

        public new Camera camera;

        private bool _shown;
        /// <summary>
        /// Time.time at which the current move ends; before then both IsFieldShown and IsFieldHided
        /// are false.
        /// </summary>
        private float _moveEnd;

        public bool IsFieldHided
        {
            get { return !_shown && !IsFieldMoving(); }
        }

        public bool IsFieldShown
        {
            get { return _shown && !IsFieldMoving(); }
        }

        protected override void Init()
        {
            base.Init();
            camera.transform.position = new Vector3(0, 0, -10);
        }

        /// <summary>Where a world point is on the screen.</summary>
        public static Vector3 WorldToScreenPoint(Vector3 world)
        {
            return Instance.camera.WorldToScreenPoint(world);
        }

        public bool IsFieldMoving()
        {
            return Time.time < _moveEnd;
        }

        public void ShowField()
        {
            // A repeated show leaves the running timer alone.
            if (_shown) return;
            _shown = true;
            _moveEnd = Time.time + MoveTime;
        }

        public void HideField()
        {
            if (!_shown) return;
            _shown = false;
            _moveEnd = Time.time + MoveTime;
        }

        /// <summary>
        /// Waits a frame at a time until the hide move is over; when the board is already hidden
        /// and still, it ends without yielding.
        /// </summary>
        public IEnumerator HideFieldRoutine()
        {
            HideField();
            while (IsFieldMoving())
                yield return null;
        }
    }
}
