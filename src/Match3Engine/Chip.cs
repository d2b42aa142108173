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

        public bool HasAnimatoion { get { throw new NotImplementedException("Playing moves"); } }
        public bool AnimationIsPlaying { get { throw new NotImplementedException("Playing moves"); } }
        public Animation GetAnimation() { throw new NotImplementedException("Playing moves"); }
        public void PlayAnimation(string name, bool loop = false) { throw new NotImplementedException("Playing moves"); }
        public void StopAnimation() { throw new NotImplementedException("Playing moves"); }
        public bool IsMatcheble() { throw new NotImplementedException("Playing moves"); }
        public void Flashing(int eventId) { throw new NotImplementedException("Playing moves"); }
        public void DestroyChip() { throw new NotImplementedException("Playing moves"); }
        public void ClearChip() { throw new NotImplementedException("Playing moves"); }
        public void ProcessMatchIn() { throw new NotImplementedException("Playing moves"); }
        public void ActivatePowerup() { throw new NotImplementedException("Playing moves"); }
        public void ParentRemove() { throw new NotImplementedException("Playing moves"); }
        public void HideChip() { throw new NotImplementedException("Playing moves"); }
        public void PoolEnter() { throw new NotImplementedException("Playing moves"); }
        public void PoolExit() { throw new NotImplementedException("Playing moves"); }
    }
}
