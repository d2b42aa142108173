using System;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// A piece on the board. Its behaviour (Berry, Bomb, Rainbow ...) sits on the same object and is reached
    /// by message: DestroyChip sends DestroyChipFunction, ClearChip sends ClearChipFunction.
    /// </summary>
    public class Chip : MonoBehaviour
    {
        public enum PowerupType { None, Bomb, Rainbow }

        [NonSerialized] public string chipType = "";
        [NonSerialized] public int id;
        [NonSerialized] public PowerupType powerup;
        [NonSerialized] public SlotForChip parentSlot;
        [NonSerialized] public Slot prevSlot;
        [NonSerialized] public Shell shell;
        public GameObject artRoot;
        public Transform shellRoot;

        [NonSerialized] public bool lockSwap, lockMatch, lockReplace, lockGravity, lockDestroy;
        [NonSerialized] public bool friable, bonus, destroing, collapseToPowerup, matching, move, swapping, swappingAnim, shuffled;
        [NonSerialized] public bool isExplodeAnotherBomb;
        [NonSerialized] public int movementID;

        /// <summary>Called when a match happens next to the chip; true when the chip handled it.</summary>
        [NonSerialized] public Func<int, bool> onMatchNear;

        /// <summary>Called when the chip is hidden; true when the owner handled it.</summary>
        [NonSerialized] public Func<bool> onHide;

        private Animation _animation;

        private void Awake()
        {
            _animation = GetComponent<Animation>();
        }

        private void OnDestroy()
        {
            if (MonoSingleton<FieldAssistant>.HasInstance)
                MonoSingleton<FieldAssistant>.Instance.allChips.Remove(this);
        }

        public bool HasAnimatoion
        {
            get { return _animation; }
        }

        public bool AnimationIsPlaying
        {
            get { return _animation && _animation.isPlaying; }
        }

        public Animation GetAnimation()
        {
            return _animation;
        }

        public void PlayAnimation(string name, bool loop = false)
        {
            if (_animation)
                _animation.Play(name);
        }

        public void StopAnimation()
        {
            if (_animation)
                _animation.Stop();
        }

        /// <summary>A chip on the board that may make a run: not locked from matching, not being destroyed, and of a colour.</summary>
        public bool IsMatcheble()
        {
            return !lockMatch && !destroing && !move && id >= 0 && parentSlot;
        }

        /// <summary>Plays the hint until the board changes.</summary>
        public void Flashing(int eventId)
        {
            StartCoroutine(FlashingRoutine(eventId));
        }

        private System.Collections.IEnumerator FlashingRoutine(int eventId)
        {
            while (MonoSingleton<SessionAssistant>.Instance.EventCount == eventId && !destroing)
            {
                if (!AnimationIsPlaying)
                    PlayAnimation("Hint");
                yield return null;
            }
        }
        /// <summary>Destroys the chip through its behaviour's DestroyChipFunction, which may refuse.</summary>
        public void DestroyChip()
        {
            if (destroing)
                return;
            destroing = true;
            SendMessage("DestroyChipFunction", null, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Clears the chip past its locks, through ClearChipFunction where its behaviour has one.</summary>
        public void ClearChip()
        {
            if (destroing)
                return;
            destroing = true;
            var behaviour = GetComponent<ChipBehaviour>();
            var clear = behaviour.GetType().GetMethod("ClearChipFunction", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            SendMessage(clear != null ? "ClearChipFunction" : "DestroyChipFunction", null, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Matches the chip where it stands.</summary>
        public void ProcessMatchIn()
        {
            DestroyChip();
        }

        /// <summary>Sets a special off where it stands.</summary>
        public void ActivatePowerup()
        {
            if (powerup == PowerupType.Rainbow)
                GetComponent<Rainbow>().DestroyLikeBomb();
            else
                DestroyChip();
        }
        /// <summary>Detaches the chip from its slot; a slot that already holds another chip keeps it.</summary>
        public void ParentRemove()
        {
            if (!parentSlot)
                return;
            if (parentSlot.chip == this)
                parentSlot.chip = null;
            parentSlot = null;
        }

        /// <summary>Takes the chip off the board with no effect; the owner of onHide may handle it instead.</summary>
        public void HideChip()
        {
            if (onHide != null && onHide())
                return;
            ParentRemove();
            GetComponent<ChipBehaviour>().Despawn();
        }

        /// <summary>The chip leaves its pool: it starts with no slot and none of the state of its last play.</summary>
        public void PoolExit()
        {
            parentSlot = null;
            prevSlot = null;
            shell = null;
            destroing = collapseToPowerup = move = swapping = swappingAnim = shuffled = false;
            isExplodeAnotherBomb = false;
            movementID = 0;
            MonoSingleton<FieldAssistant>.Instance.allChips.Add(this);
        }

        /// <summary>The chip goes back to its pool.</summary>
        public void PoolEnter()
        {
            ParentRemove();
            MonoSingleton<FieldAssistant>.Instance.allChips.Remove(this);
        }
    }
}
