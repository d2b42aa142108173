/*
 * A layered cover over a chip that loses one layer for each game event that hits it. While it is
 * attached it locks the chip against destroy, swap and replace, after saving the chip's earlier
 * flags. When the last layer goes, it restores those flags, detaches from the chip and destroys
 * itself. Each layer has its own sprite. The session event count is stamped at wake-up and again
 * at each hit, which keeps a shell from losing two layers in one event.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Match3Engine
{
    public class Shell : MonoBehaviour
    {
        public string CrushSoundName;

        public UnityEngine.Sprite[] sprites;

        public int power;

        public bool blocker;

        protected SpriteRenderer _sr;

        protected Chip _chip;

        protected int _birth;

        protected bool _defChipLockSwap;
        protected bool _defChipLockDestroy;
        protected bool _defChipLockReplace;

        /// <summary>
        /// SetPower reads sprites[power - 1], so a power above this count has no sprite.
        /// </summary>
        public int MaxPower
        {
            get { return sprites.Length; }
        }

        private void Awake()
        {
            MonoSingleton<FieldAssistant>.Instance.CacheItem(this);
            _sr = GetComponent<UnityEngine.SpriteRenderer>();
            _birth = MonoSingleton<SessionAssistant>.Instance.EventCount;
        }

        private void OnDestroy()
        {
            if (MonoSingleton<FieldAssistant>.HasInstance)
            {
                MonoSingleton<FieldAssistant>.Instance.RemoveCachedItem(this);
            }
        }

        public virtual void Initialize()
        {
            if (!_chip)
            {
                return;
            }

            // The flags are saved before they are forced true, so TryDestroyFunction can hand back
            // the chip's own settings.
            _defChipLockDestroy = _chip.lockDestroy;
            _defChipLockSwap = _chip.lockSwap;
            _defChipLockReplace = _chip.lockReplace;

            _chip.lockDestroy = true;
            _chip.lockSwap = true;
            _chip.lockReplace = true;
        }
        
        public virtual void SetChip(Chip chip)
        {
            _chip = chip;
            if (chip.shellRoot != null)
            {
                // Parenting with worldPositionStays false keeps the shell's local offset relative
                // to its new parent.
                transform.SetParent(chip.shellRoot, false);
            }
            else
            {
                transform.SetParent(_chip.transform, false);
            }
            Initialize();
        }

        public virtual Chip GetChip()
        {
            return _chip;
        }
        
        public virtual void SetPower(int power)
        {
            this.power = Mathf.Max(0, power);

            // At power 0 the sprite is left unchanged.
            if (this.power > 0)
            {
                _sr.sprite = sprites[this.power - 1];
            }
        }

        public virtual bool ProcessMatchIn()
        {
            StartCoroutine(TryDestroyFunction());
            return true;
        }
        
        public virtual bool ProcessExplodeIn()
        {
            StartCoroutine(TryDestroyFunction());
            return true;
        }
        
        public virtual bool ProcessMatchNear(int nearId)
        {
            if (GetChip() && GetChip().friable)
            {
                StartCoroutine(TryDestroyFunction());
                return true;
            }

            return false;
        }

        public virtual bool ProcessClear()
        {
            // Forcing power to 1 makes the next accepted hit remove the shell outright.
            power = 1;
            StartCoroutine(TryDestroyFunction());
            return true;
        }

        protected virtual IEnumerator TryDestroyFunction()
        {
            // Example: a shell with power 2 that is hit twice in one event drops to 1 and ignores
            // the second hit, and a hit in a later event takes it to 0. All the work runs before
            // the first yield, so it happens inside the StartCoroutine call.
            if (_birth != MonoSingleton<SessionAssistant>.Instance.EventCount && power > 0)
            {
                _birth = MonoSingleton<SessionAssistant>.Instance.EventCount;
                SetPower(power - 1);
                MonoSingleton<PoolManager>.Instance.IceCrushEffect_Pool.GetObject().Spawn(null, transform.position);
                MonoSingleton<AudioAssistant>.Instance.Shot(CrushSoundName);
                if (power == 0)
                {
                    // A shell without a chip has nothing to give back.
                    if (_chip)
                    {
                        _chip.lockDestroy = _defChipLockDestroy;
                        _chip.lockSwap = _defChipLockSwap;
                        _chip.lockReplace = _defChipLockReplace;
                        // The chip's shell link is cleared only if it still points at this shell.
                        if (_chip.shell == this)
                        {
                            _chip.shell = null;
                        }
                    }
                    Destroy(gameObject);
                }
            }
            yield break;
        }
    }
}
