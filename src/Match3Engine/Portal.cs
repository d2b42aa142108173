/*
 * Moves a chip from an input portal's slot to the slot of its connected portal. Only the input
 * portal polls each frame. When its move check passes, it starts a delayed routine that hands the
 * chip to the connected portal's Transfer, so the animation coroutine runs on the exit side. The
 * input's routine reference stays set for the whole hop, which blocks new moves. It is cleared
 * when the exit portal calls EndTransferChip on its own Connected.
 */
using UnityEngine;
using System.Collections;

namespace Match3Engine
{
    public class Portal : Immovable
    {
        public Sprite[] sprites;
        public Portal Connected;
        Coroutine _moveCoroutineRef;
        public bool isInput;

        public Portal() { }

        public override void Initialize()
        {
            // A negative id marks the input end. Output portals are turned half a turn about the z
            // axis.
            if (id < 0) isInput = true;
            if (!isInput) transform.Rotate(Vector3.forward * 180);
        }     
        protected void Update()
        {
            // A move starts only while no routine reference is held, so only one hop runs at a
            // time.
            if (isInput)
                if (_moveCoroutineRef == null)
                    if (this.ValidateMove())
                        _moveCoroutineRef = this.StartCoroutine(MoveChipsRoutine(0.1f));
        }
        bool ValidateMove()
        {
            // The chip must be live, not moving and resting exactly on the slot position, and the
            // exit slot must be empty. Both slots must be unlocked, not waiting for a chip, and
            // have gravity on.
            return GetChip() != null && !GetChip().destroing && Connected.GetChip() == null
                       && !GetChip().move && GetChip().transform.position == slot.transform.position
                       && !Connected.slot.locked && !slot.locked
                       && !Connected.slot.waitChip && !slot.waitChip
                       && Connected.slot.gravity && slot.gravity;
        }
        
        IEnumerator MoveChipsRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);

            yield return new WaitWhile(() => { return !SessionAssistant.Instance.CanIGravity(); });

            // The board may have changed during the waits, so the chip and exit are checked again.
            // On failure the reference is cleared so that Update can retry.
            if (GetChip() == null || GetChip().destroing || Connected.GetChip() != null)
            {
                this._moveCoroutineRef = null;
                yield break;
            }
            Connected.Transfer(GetChip());
        }
        protected void Transfer(Chip chip)
        {
            this.StartCoroutine(TransferChipRoutine(chip));
        }
		IEnumerator TransferChipRoutine(Chip chip)
		{
            // Raised here and lowered at the end of the routine, so the count brackets the whole
            // transfer.
            SessionAssistant.Instance.Matching(1);

            // The animation playing before PortalIn is recorded so it can be resumed after
            // PortalOut.
            string prevChipAnim = string.Empty;
            if (chip.HasAnimatoion)
            {
                if (chip.AnimationIsPlaying)
                    prevChipAnim = Utils.GetCurrAnimationName(chip.GetAnimation());
                chip.PlayAnimation("PortalIn");
                if (chip.AnimationIsPlaying)
                {
                    var endTime = Time.time + chip.GetAnimation().GetClip("PortalIn").length;
                    yield return new WaitWhile(() => { return chip && !chip.destroing && Time.time < endTime; });
                }
            }

            // The chip is placed in this exit portal's slot and snapped to its position below.
            this.SetChip(chip);

            if (chip != null && !chip.destroing)
            {
                chip.transform.position = slot.transform.position;
                if (chip.HasAnimatoion)
                {
                    chip.PlayAnimation("PortalOut");
                    // The wait for PortalOut only happens when an earlier animation was recorded.
                    if (!string.IsNullOrEmpty(prevChipAnim))
                    {
                        chip.PlayAnimation(prevChipAnim, true);
                        if (chip.AnimationIsPlaying)
                        {
                            var endTime = Time.time + chip.GetAnimation().GetClip("PortalOut").length;
                            yield return new WaitWhile(() => { return chip && !chip.destroing && Time.time < endTime; });
                        }
                    }
                }
            }

            SessionAssistant.Instance.Matching(-1);
            // Releases the portal this one is connected to. For the input portal to move again,
            // the exit portal's Connected must point back at it.
            Connected.EndTransferChip();
		}
        public void EndTransferChip()
        {
            _moveCoroutineRef = null;
        }
        protected void SetChip(Chip chip)
        {
            this.slot.SetChip(chip);
        }
		public Chip GetChip()
        {
            return this.slot.GetChip();
        }
    }
}
