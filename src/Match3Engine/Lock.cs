/*
 * Chip lock with a hit counter. While power is above zero it turns off slot gravity and turns on
 * the chip's swap, destroy, gravity and replace locks, saving the prior values first. Each match,
 * explosion or clear lowers power by one and updates the field's lock grid. At zero the saved
 * values are restored, gravity shading is recomputed, and the lock detaches and destroys itself.
 * Neighbouring matches count only when the locked chip is friable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Lock : ChipBehaviour
    {
        public Slot slot;
        public int power;

        protected Locker _locker;
        protected bool _defSlotGravity;
        protected bool _defChipLockSwap;
        protected bool _defChipLockDestroy;
        protected bool _defChipLockGravity;
        protected bool _defChipLockReplace;

        private void Awake()
        {
            _locker = GetComponent<Locker>();
            FieldAssistant.Instance.CacheItem(this);
        }

        private void OnDestroy()
        {
            if (FieldAssistant.HasInstance) FieldAssistant.Instance.RemoveCachedItem(this);
        }

        public override Chip GetChip()
        {
            return slot.GetChip();
        }

        /// <summary>
        /// Expects a chip in the slot when power is positive; a lock with zero power changes
        /// nothing.
        /// </summary>
        public void Initialize()
        {
            if (power > 0)
            {
                SetLockPower(power);
                _defSlotGravity = slot.gravity;
                slot.gravity = false;
                var chip = GetChip();
                _defChipLockSwap = chip.lockSwap;
                _defChipLockDestroy = chip.lockDestroy;
                _defChipLockGravity = chip.lockGravity;
                _defChipLockReplace = chip.lockReplace;
                chip.lockSwap = true;
                chip.lockDestroy = true;
                chip.lockGravity = true;
                chip.lockReplace = true;
                
                // Shading is recomputed because slot gravity just changed.
                SlotGravity.Reshading();
            }
        }
        
        public void SetLockPower(int power)
        {
            this.power = Mathf.Max(0, power);
            _locker.SetPower(this.power);
        }

        public bool ProcessMatchIn()
        {
            StartCoroutine(TryDestroyFunction());
            return true;
        }

        public bool ProcessExplodeIn()
        {
            StartCoroutine(TryDestroyFunction());
            return true;
        }

        public bool ProcessMatchNear(int nearId)
        {
            if (GetChip() && GetChip().friable)
            {
                StartCoroutine(TryDestroyFunction());
                return true;
            }
            return false;
        }
        
        public bool ProcessClear()
        {
            // Clear sets power to at most 1 so the next crush fully opens the lock; an open lock
            // stays open.
            power = Mathf.Min(power, 1);
            StartCoroutine(TryDestroyFunction());
            return true;
        }

        /// <summary>
        /// For example, with power 2 the first hit leaves 1 and stops after the crush effect, and
        /// the second hit reaches 0 and unlocks. A call with power already 0 does nothing.
        /// </summary>
        private IEnumerator TryDestroyFunction()
        {
            if (power > 0)
            {
                SetLockPower(power - 1);
            }
            else yield break;
            FieldAssistant.Instance.field.lockchip[slot.x, slot.y] = power;
            _locker.Crush();
            if (power > 0) yield break;

            if (power == 0)
            {
                slot.gravity = _defSlotGravity;
                var chip = GetChip();
                // The chip may be gone by now; slot gravity is restored regardless.
                if (chip)
                {
                    chip.lockSwap = _defChipLockSwap;
                    chip.lockDestroy = _defChipLockDestroy;
                    chip.lockGravity = _defChipLockGravity;
                    chip.lockReplace = _defChipLockReplace;
                }

                SlotGravity.Reshading();
                slot.SetLock(null);
                Destroy(gameObject);
            }
        }
    }
}
