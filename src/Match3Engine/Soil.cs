/*
 * Soil is a shell laid over a chip that locks the chip's swap, match and replacement while the
 * shell has power left. It lifts the chip's renderers by 40 sorting orders under an overlay
 * sprite. Each hit in a new session event lowers power by one. At zero it restores the saved locks
 * and sorting orders, detaches itself and destroys its object. Whenever the session change counter
 * moves, it recomputes its neighbours through BorderedTile, throttled by timers. SetChip must run
 * first, since Initialize and the border logic rely on _chip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Soil : Shell
    {
        public float chipScale = 1f;
            
        public Sprite chipOverlay;
        protected BorderedTile _tile;

        protected SpriteRenderer _midSr;
        protected SpriteRenderer _topSr;

        /// <summary>
        /// The chip's own lockMatch, saved so that it can be restored when the soil is cleared.
        /// </summary>
        protected bool _defChipLockMatch;

        private string prevAnim;

        /// <summary>
        /// Last seen change counter, a pending-update flag and the earliest time the next border
        /// check may be scheduled.
        /// </summary>
        private int _prevChangesId;
        private bool _updateBorders;
        private float _nextUpdateTime;

        private void Awake()
        {
            MonoSingleton<FieldAssistant>.Instance.CacheItem(this);
            _chip = GetComponent<Chip>();
            _sr = GetComponent<SpriteRenderer>();
            _tile = GetComponent<BorderedTile>();

            // Recording the spawn event makes hits in that same event ignored by
            // TryDestroyFunction.
            _birth = MonoSingleton<SessionAssistant>.Instance.EventCount;
        }

        private void OnDestroy()
        {
            if (MonoSingleton<FieldAssistant>.HasInstance)
                MonoSingleton<FieldAssistant>.Instance.RemoveCachedItem(this);
        }


        private void Update()
        {
            if (_prevChangesId != MonoSingleton<SessionAssistant>.Instance.changes)
            {
                _prevChangesId = MonoSingleton<SessionAssistant>.Instance.changes;
                _updateBorders = true;
            }

            // Schedules at most one DetectBorders per 0.2 s, run 0.1 s later, however often
            // changes arrive.
            if (_updateBorders && Time.time > _nextUpdateTime)
            {
                _updateBorders = false;
                _nextUpdateTime = Time.time + 0.2f;
                Invoke("DetectBorders", 0.1f);
            }

            if (_chip != null) transform.position = _chip.transform.position;
        }

        public override void SetChip(Chip chip)
        {
            _chip = chip;
            // The false argument keeps the soil's local transform values when it is parented under
            // the chip.
            transform.SetParent(chip.transform, false);
            Initialize();
        }

        public override void Initialize()
        {
            if (_chip)
            {
                _defChipLockSwap = _chip.lockSwap;
                _defChipLockMatch = _chip.lockMatch;
                _defChipLockReplace = _chip.lockReplace;
                _chip.lockSwap = true;
                _chip.lockMatch = true;
                _chip.lockReplace = true;

                // Chips with this id keep their sorting orders and get no Locked animation or
                // overlay.
                if (_chip.id != 20) //hack
                {
                    var maxSortOrder = 0;

                    // Deactivating itself first keeps the soil's own renderers out of the
                    // active-only searches, so only the chip's renderers are shifted.
                    gameObject.SetActive(false);

                    foreach (var rend in _chip.GetComponentsInChildren<SpriteRenderer>(false))
                    {
                        // For example, chip renderers at orders 3 and 5 become 43 and 45, and the
                        // overlay is then created at 46.
                        rend.sortingOrder += 40;
                        if (rend.sortingOrder > maxSortOrder) maxSortOrder = rend.sortingOrder;
                    }

                    foreach (var ps in _chip.GetComponentsInChildren<ParticleSystem>(false)) ps.GetComponent<Renderer>().sortingOrder += 40;

                    gameObject.SetActive(true);

                    _chip.PlayAnimation("Locked");

                    _midSr = Utils.CreateChildSprite(transform, "MidSr", maxSortOrder + 1);
                    _midSr.sprite = chipOverlay;
                }
            }

            SetPower(power);
            DetectBorders();
        }

        public override void SetPower(int power)
        {
            // Negative power is clamped to 0. The top sprite appears only when power is above 1
            // and uses sprites[power - 2], so power 3 shows sprites[1]. A power of 1 or 0 removes
            // it.
            this.power = Mathf.Max(0, power);
            if (this.power > 1)
            {
                if (_topSr == null) _topSr = Utils.CreateChildSprite(transform, "TopSr", _sr.sortingOrder + 2);
                _topSr.sprite = sprites[this.power - 2];
            }
            else
            {
                if (_topSr != null )
                {
                    Destroy(_topSr.gameObject);
                }
            }
        }

        public override bool ProcessMatchIn()
        {
            StartCoroutine(TryDestroyFunction());
            // Returns true unless the chip is a bonus and power is at most 1.
            return !GetChip().bonus || power > 1;
        }

        public override bool ProcessExplodeIn()
        {
            StartCoroutine(TryDestroyFunction());
            return !GetChip().bonus || power > 1;
        }

        public override bool ProcessMatchNear(int nearId)
        {
            // A near match damages the soil only while it has a chip, and otherwise reports false.
            if (GetChip())
            {
                StartCoroutine(TryDestroyFunction());
                return !GetChip().bonus || power > 1;
            }

            return false;
        }

        protected override IEnumerator TryDestroyFunction()
        {
            // Takes at most one hit per event. For example, power 2 hit in event 5 drops to 1, and
            // a second hit in event 5 is ignored because _birth now equals 5.
            if (_birth != MonoSingleton<SessionAssistant>.Instance.EventCount && power > 0)
            {
                _birth = MonoSingleton<SessionAssistant>.Instance.EventCount;
                SetPower(power - 1);

                MonoSingleton<PoolManager>.Instance.SoilCrushEffect_Pool.GetObject().Spawn(null, transform.position);
                MonoSingleton<AudioAssistant>.Instance.Shot(CrushSoundName);

                if (power == 0)
                {
                    // At zero power the saved locks and the 40-order shift are undone and the soil
                    // detaches from the chip before destroying itself.
                    _chip.lockSwap = _defChipLockSwap;
                    _chip.lockMatch = _defChipLockMatch;
                    _chip.lockReplace = _defChipLockReplace;

                    _chip.shell = null;
                    foreach (var rend in _chip.GetComponentsInChildren<SpriteRenderer>()) rend.sortingOrder -= 40;

                    foreach (var ps in _chip.GetComponentsInChildren<ParticleSystem>(false)) ps.GetComponent<Renderer>().sortingOrder -= 40;

                    gameObject.SetActive(false);
                    _chip.PlayAnimation("Idle");

                    Destroy(gameObject);
                }
            }
            yield break;
        }

        private void DetectBorders()
        {
            // Borders need the chip's slot coordinates, so nothing changes while the chip is
            // unslotted.
            if (!_chip || !_chip.parentSlot)
                return;
            
            var chipSlot = _chip.parentSlot.slot;

            foreach (var item in Utils.DirMap)
            {
                var offset = item.Value;
                var otherSlot = MonoSingleton<FieldAssistant>.Instance.GetSlot(chipSlot.x + offset[0], chipSlot.y + offset[1]);
                // A side counts as open when it has no neighbour chip, or when the neighbour is
                // neither a Ground chip nor soil-covered. Only Ground or soil neighbours leave
                // that side closed.
                if (otherSlot != null && otherSlot.GetChip() != null)
                    _tile.Env[item.Key] = otherSlot.GetChip().id != (int)CollectItemId.Ground &&
                                          (otherSlot.GetChip().shell == null || !(otherSlot.GetChip().shell is Soil));
                else
                    _tile.Env[item.Key] = true;
            }

            _tile.UpdateState();
        }
    }
}
