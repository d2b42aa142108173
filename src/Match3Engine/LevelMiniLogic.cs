/*
 * Base for per-level rule components. It keeps four status flags that subclasses set and the
 * virtual Is* properties report, unless a subclass overrides a property to compute the value
 * itself. Initialize only marks the logic as playing, and MainRoutine is an empty coroutine for
 * subclasses to replace.
 */
using UnityEngine;
using System.Collections;
using Match3Level;
using System.Collections.Generic;

namespace Match3Engine
{
    public class LevelMiniLogic : MonoBehaviour
    {
        protected bool _complete;
        protected bool _failed;
        protected bool _finished;
        protected bool _playing = true;

        public virtual bool IsPlaying
        {
            get
            {
                return _playing;
            }
        }

        public virtual bool IsComplete
        {
            get
            {
                return _complete;
            }
        }

        public virtual bool IsFailed
        {
            get
            {
                return _failed;
            }
        }

        public virtual bool IsFinished
        {
            get
            {
                return _finished;
            }
        }

        public virtual void Initialize(FieldData fd)
        {
            _playing = true;
        }

        /// <summary>
        /// Besides restoring the starting flags, this stops every coroutine running on this
        /// component, so a subclass routine starts again only through a new Initialize call.
        /// </summary>
        public virtual void ResetAll()
        {
            _playing = true;
            _complete = false;
            _failed = false;
            _finished = false;
            StopAllCoroutines();
        }

        protected virtual IEnumerator MainRoutine()
        {
            yield break;
        }
    }
}
