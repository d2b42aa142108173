/*
 * Honey overlay that locks a slot and its chip until enough hits wear it away. Initialize saves
 * the slot's gravity and locked flags and the chip's swap, match and replace locks, then forces
 * them on. The final hit restores those saved values, reports a honey collect and despawns. A
 * static change counter lets every instance redraw its border edges in Update whenever any honey
 * appears or disappears. Instances join the field cache on pool exit and leave it on pool entry or
 * destruction.
 */
using System;
using UnityEngine;

namespace Match3Engine
{
    public sealed class Honey : Immovable, IUnityPoolable
    {
        /// <summary>
        /// Shared by all instances and bumped whenever honey is added or removed, so every instance
        /// recomputes its borders on its next Update.
        /// </summary>
        private static int honeyChanges = 0;
        
        public SpriteRenderer Sr;
        public Sprite[] sprites;
        public Action DespawnAction { get; set; }
        private int _lockPower;
        private Locker _locker;
        private SpriteRenderer topSr;
        private BorderedTile _tile;
        /// <summary>
        /// The last counter value this instance drew its borders for.
        /// </summary>
        private int _prevChangesId = 0;
        /// <summary>
        /// These are saved in Initialize and written back on removal. The chip values are applied
        /// to whichever chip is in the slot at that time.
        /// </summary>
        private bool _prevSlotGravity;
        private bool _prevSlotLocked;
        private bool _prevChipLockSwap;
        private bool _prevChipLockMatch;
        private bool _prevChipLockReplace;
        private Vector3 _defScale;

        private void Awake()
        {
            _tile = GetComponent<BorderedTile>();
            if(!Sr) Sr = GetComponentInChildren<SpriteRenderer>();
            _locker = GetComponent<Locker>();
            _defScale = transform.localScale;
        }

        private void OnDestroy()
        {
            if (FieldAssistant.HasInstance) FieldAssistant.Instance.RemoveCachedItem(this);
        }

        private void Update()
        {
            if (_prevChangesId != honeyChanges)
            {
                _prevChangesId = honeyChanges;
                UpdateBorders();
            }
        }

        public void OnPoolEnter()
        {
            FieldAssistant.Instance.RemoveCachedItem(this);
        }

        public void OnPoolExit()
        {
            FieldAssistant.Instance.CacheItem(this);
        }

        public Honey Spawn(Transform parent, Vector3 pos)
        {
            transform.SetParent(parent, false);
            transform.position = pos;
            transform.localScale = _defScale;
            return this;
        }

        public override void Initialize()
        {
            FieldAssistant.Instance.field.honey[slot.x, slot.y] = 1;
            _prevSlotGravity = slot.gravity;
            _prevSlotLocked = slot.locked;
            slot.gravity = false;
            slot.locked = true;
            slot.GetHoney().GetComponent<Animation>().Play("Appear");
            if (slot.GetChip())
            {
                _prevChipLockSwap = slot.GetChip().lockSwap;
                _prevChipLockMatch = slot.GetChip().lockMatch;
                _prevChipLockReplace = slot.GetChip().lockReplace;
                slot.GetChip().lockSwap = true;
                slot.GetChip().lockMatch = true;
                slot.GetChip().lockReplace = true;
            }
            // Picks a random variant; an empty array keeps the assigned sprite.
            if (sprites.Length > 0) Sr.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];

            SetLockPower(_lockPower);
            // Pre-incrementing marks this instance as up to date, while neighbours still see a
            // changed value and refresh their edges.
            _prevChangesId = (++honeyChanges);
            UpdateBorders();
        }
        
        public void SetLockPower(int power)
        {
            // Negative power is clamped to 0.
            _lockPower = Mathf.Max(0, power);
            _locker.SetPower(_lockPower);
        }
        
        public bool ProcessExplodeIn()
        {
            NearCrushFunction();
            return true;
        }

        public bool ProcessMatchNear(int nearId)
        {
            NearCrushFunction();
            return true;

        }

        public bool ProcessClear()
        {
            NearCrushFunction();
            return true;
        }
        
        private void NearCrushFunction()
        {
            // Power counts the extra hits needed. For example, power 2 takes hits 2→1 and 1→0, and
            // the third hit removes the honey.
            if (_lockPower <= 0)
            {
                PoolManager.Instance.HoneyCrushEffect_Pool.GetObject().Spawn(null, transform.position);
                slot.gravity = _prevSlotGravity;
                slot.locked = _prevSlotLocked;
                if (slot.GetChip())
                {
                    slot.GetChip().lockSwap = _prevChipLockSwap;
                    slot.GetChip().lockMatch = _prevChipLockMatch;
                    slot.GetChip().lockReplace = _prevChipLockReplace;
                }
                FieldAssistant.Instance.field.honey[slot.x, slot.y] = 0;
                
                SessionAssistant.logic.Collect(new CollectItemData()
                {
                    id = (int)CollectItemId.Honey,
                    item = transform,
                    bornPos = transform.position,
                    objGenerator = () => PoolManager.Instance.FlyHoney_Pool.GetObject().Spawn(null, Vector3.down * 100).gameObject
                });
                // Clears the slot's reference only if it still points to this instance.
                if(slot.GetHoney() == this) slot.SetHoney(null);
                honeyChanges++;
                Despawn();
            }
            else
            {
                SetLockPower(_lockPower - 1);
                _locker.Crush();
            }
        }

        private void UpdateBorders()
        {
            if (!slot) return;
            foreach (var dir in Utils.DirMap)
            {
                var offs = dir.Value;
                Slot next = FieldAssistant.Instance.GetSlot(slot.x + offs[0], slot.y + offs[1]);
                // An edge is marked where the neighbour is off the field or has no honey.
                _tile.Env[dir.Key] = next == null || next.GetHoney() == null;
            }
            _tile.UpdateState();
        }

        public void Despawn()
        {
            // Pooled instances go back through the pool's callback; others are destroyed.
            if (DespawnAction != null) DespawnAction();
            else Destroy(gameObject);
        }

        GameObject IUnityPoolable.gameObject => gameObject;
    }
}
