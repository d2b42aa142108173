/*
 * A block that crushes never destroy. Each crush advances an Animator Level integer through 1, 2
 * and 3, and on the third crush level resets to 0. After 70% of the animation's length it spawns a
 * bubble, placed in the slot above when that slot exists and has no block. Otherwise the bubble is
 * created on the bottle's own slot and popped immediately.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    public class BubbleBottle : Block
    {
        public Bubble bubbleTemplate;
        public Transform bubbleSpawnPos;
        private Animator _animator;

        public override void Initialize()
        {
            _birth = SessionAssistant.Instance.EventCount;
            level = 0;
            _animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Places the bottle on slot directly, locking the slot and turning its gravity off.
        /// </summary>
        public void SetSlot(Slot slot)
        {
            this.slot = slot;
            slot.SetBlock(this);
            slot.gravity = false;
            slot.locked = true;
            transform.SetParent(slot.transform, false);
            transform.position = slot.transform.position;
        }

        public override bool ProcessMatchNear(int nearId)
        {
            return base.ProcessMatchNear(nearId);
        }

        public override bool ProcessExplodeIn()
        {
            return base.ProcessExplodeIn();
        }

        public override bool ProcessMatchIn()
        {
            return base.ProcessMatchIn();
        }

        public float PlayAnimation(int lvl)
        {
            if(_animator == null)
                _animator = GetComponent<Animator>();
            _animator.SetInteger("Level", lvl);

            // Returns the length of the state that layer 0 is in at the moment of the call.
            return _animator.GetCurrentAnimatorStateInfo(0).length;
        }

        public override void TryCrush(bool force = false)
        {
            level++;
            var animDuration = PlayAnimation(level);
            if (level >= 3)
            {
                level = 0;
                StartCoroutine(SpawnBubble(animDuration));
            }
        }

        private IEnumerator SpawnBubble(float animTime)
        {
            yield return new WaitForSeconds(animTime*0.7f);
            if (slot.topSlot && slot.topSlot.GetBlock() == null)
            {
                var bubb = FieldAssistant.Instance.GetNewBubble(slot.topSlot.x, slot.topSlot.y, slot.topSlot.transform.position);
                bubb.Init(slot.topSlot);
            }
            else
            {
                var bubb = FieldAssistant.Instance.GetNewBubble(slot.x, slot.y, slot.transform.position);
                bubb.Init(slot.topSlot, true);
            }
        }
    }
}
