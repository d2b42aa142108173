/*
 * Implements a multi-layer garden block that hands out shovel chips. Each crush removes one layer
 * and hides one chip icon, then starts coroutines that pick random free slots, fly shovels there
 * from the box's chip slots and swap them into place. Target slots are reserved in a session-wide
 * list shared by all running routines, so concurrent routines skip slots already claimed. The
 * session's waiting and Animate counters are held for the whole flight. When the last layer goes,
 * one final routine also removes the block and turns gravity back on for its slot.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
    public class GardenBox : Block
    {
        /// <summary>
        /// Start points for flying shovels and the layer icons. The routine indexes them by the
        /// count of chosen slots, so there must be at least pointsCount entries.
        /// </summary>
        public Transform[] chipSlots;
        private SpriteRenderer[] _chipRenderers;
        
        public override void Initialize()
        {
            // Gravity stays off for the slot while the box stands; it is turned back on only when
            // the last layer is removed.
            slot.gravity = false;
            // Recording the current event count makes TryCrush ignore hits from the same event the
            // box was set up in.
            _birth = SessionAssistant.Instance.EventCount;
            _chipRenderers = new SpriteRenderer[chipSlots.Length];
            for (int i = 0; i < chipSlots.Length; i++)
            {
                _chipRenderers[i] = chipSlots[i].GetComponent<SpriteRenderer>();
                _chipRenderers[i].sprite = sprites[0];
            }
        }

        public override bool ProcessExplodeIn()
        {
            TryCrush();
            return true;
        }

        public override bool ProcessMatchNear(int nearId)
        {
            return false;
        }

        public override void TryCrush(bool force = false)
        {
            // Only the first hit per session event counts. A second call in the same event returns
            // at once, and force is not consulted here.
            if (_birth == SessionAssistant.Instance.EventCount) return;
            _birth = SessionAssistant.Instance.EventCount;

            if (level <= 0) return;
            PoolManager.Instance.LockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            AudioAssistant.Instance.Shot("RopeCrush");
            level--;
            // Hides one icon per lost layer. For example, with three icons and level going from 3
            // to 2, 3 > 2 holds, so the first still-enabled icon is disabled.
            if (_chipRenderers.Length > level)
            {
                foreach (SpriteRenderer r in _chipRenderers)
                {
                    if (r.enabled)
                    {
                        r.enabled = false;
                        break;
                    }
                }
            }
            // On the last layer a single routine runs that also destroys the box; level is clamped
            // so the grid later records 0.
            if (level <= 0)
            {
                level = 0;
                StartCoroutine(ChipConvertRoutine(chipSlots, slot.x, slot.y, id, 1, true));
                return;
            }
            // Intermediate layers start five independent routines, each delivering one shovel.
            for (int i = 0;  i < 5; i++) StartCoroutine(ChipConvertRoutine(chipSlots, slot.x, slot.y, id, 1));
        }
        
        protected IEnumerator ChipConvertRoutine(Transform[] pos, int centerX, int centerY, int chipId, int pointsCount, bool destroy = false)
        {
            // Shared reservation list: slots added here are excluded by every other running
            // routine until released at the end.
            List<Slot> globalSelectedSlots = SessionAssistant.Instance.GetSelectedSlots(typeof(GardenBox));
            Slot center = FieldAssistant.Instance.GetSlot(centerX, centerY);
            if (center == null) yield break;
            Dictionary<Slot, Chip> usedSlots = new Dictionary<Slot, Chip>();
            List<GameObject> particles = new List<GameObject>();
            // Excluded chip ids are those the level still needs collected plus every GardenBox id,
            // so shovels never replace goal chips.
            List<int> ids = SessionAssistant.logic.GetNeedCollectList(true);

            List<MonoBehaviour> gardenBoxes = FieldAssistant.Instance.GetCachedItems(typeof(GardenBox));
            foreach (GardenBox box in gardenBoxes)
            {
                if (!ids.Contains(box.id))
                {
                    ids.Add(box.id);
                }
            }
            
            int i = 0;
            int loop = 0;
            // Makes up to ten attempts, and each successful pick reserves its slot. A null pick
            // just uses up an attempt, so fewer than pointsCount slots may be found.
            while (i < pointsCount)
            {
                loop++;
                if (loop > 10) break;
                Slot newSlot = FieldAssistant.Instance.GetRandomSlot(null, (s) =>
                {
                    return FieldAssistant.Instance.CanSetChip(s, true, true)
                           && !globalSelectedSlots.Contains(s)
                           && s.GetPortal() == null
                           && (!s.GetChip() || !ids.Contains(s.GetChip().id));
                });
                if (newSlot != null)
                {
                    globalSelectedSlots.Add(newSlot);
                    usedSlots.Add(newSlot, null);
                    i++;
                }
            }

            // This is the shortfall. For example, pointsCount 1 with no free slot gives 1, and the
            // loop below spawns that shovel at the box and matches it in place at once.
            int lockedChipsCount = pointsCount - usedSlots.Count;
            
            // Held until the routine ends. The early exit on a missing center happens before this
            // point, so it never leaves the counters raised.
            SessionAssistant.Instance.waiting++;
            SessionAssistant.Instance.Animate(1);
            int counter = 0;
            // The keys are copied because values are assigned while iterating, which a live
            // dictionary enumeration does not allow.
            List<Slot> keys = new List<Slot>(usedSlots.Keys); //copy keys
            foreach(Slot slot in keys)
            {
                usedSlots[slot] = FieldAssistant.Instance.GetNewShovel(slot.x, slot.y, pos[counter++].position);
                var sr = usedSlots[slot].GetComponentInChildren<SpriteRenderer>();
                // Raised sorting keeps the shovel above other chips in flight; it is lowered again
                // before placement.
                sr.sortingOrder += 50;
                usedSlots[slot].transform.SetParent(null);
                var particle = PoolManager.Instance.FlyParticle_Pool.GetObject().Spawn(usedSlots[slot].transform, Vector3.zero);
                particles.Add(particle.gameObject);
            }
            

            for (int j = 0; j < lockedChipsCount; j++)
            {
                Chip lockChip = FieldAssistant.Instance.GetNewShovel(centerX, centerY, pos[0].position);
                Debug.LogError(lockChip);
                lockChip.ProcessMatchIn();
            }
            
            float maxDuration = 0f;
            foreach (var chipSlot in usedSlots)
            {
                float time = AnimationAssistant.Instance.CollectElemFlyTo(chipSlot.Value.transform, chipSlot.Key.transform.position, (Vector3.up * 0.5f).Rotate2DVec(Random.Range(0, 360)), 0.00001f, 0.5f, 0.9f, 0.7f);
                if (time > maxDuration) maxDuration = time;
            }
            // Starts the fade 0.2 s before the longest flight lands, so the old chip has faded
            // when the shovel arrives.
            yield return new WaitForSeconds(maxDuration - 0.2f);
            foreach (var chipSlot in usedSlots)
            {
                if (chipSlot.Key.GetChip())
                {
                    SpriteRenderer sr = chipSlot.Key.GetChip().GetComponentInChildren<SpriteRenderer>();
                    if (sr != null)
                    {
                        sr.DOColor(Constants.TRANSPARENT_COLOR, 0.2f);
                    }
                }
            }
            yield return new WaitForSeconds(0.15f);
            foreach (var particle in particles)
            {
                Destroy(particle.gameObject);
            }
            foreach (var chipSlot in usedSlots)
            {
                var sr = chipSlot.Value.GetComponentInChildren<SpriteRenderer>();
                sr.sortingOrder -= 50;
                if (chipSlot.Key.GetChip())
                {
                    // Chips locked against replacement, or with an excluded id, stay. Their fade
                    // is cancelled and their color reset, and the shovel is hidden instead.
                    if (chipSlot.Key.GetChip().lockReplace || ids.Contains(chipSlot.Key.GetChip().id))
                    {
                        var srnew = chipSlot.Key.GetChip().GetComponentInChildren<SpriteRenderer>();
                        srnew.DOKill();
                        srnew.color = Color.white;
                        chipSlot.Value.HideChip();
                        continue;
                    }
                    else
                    {
                        chipSlot.Key.GetChip().HideChip();
                    }
                }
                chipSlot.Key.SetChip(chipSlot.Value);
            }
            
            // Reservations are released only after placement, so other routines cannot pick these
            // slots mid-swap.
            yield return new WaitForSeconds(0.1f);
            foreach (var chipSlot in usedSlots)
            {
                globalSelectedSlots.Remove(chipSlot.Key);
            }
            SessionAssistant.Instance.waiting--;
            SessionAssistant.Instance.Animate(-1);
            // Only the last-layer routine removes the block, after its own shovel has landed.
            if (destroy)
            {
                PoolManager.Instance.LockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
                AudioAssistant.Instance.Shot("RopeCrush");
                slot.SetBlock(null);
                Destroy(gameObject);
                slot.gravity = true;
                // Level is 0 here, so the block cell in the field grid is cleared.
                FieldAssistant.Instance.field.blocks[slot.x, slot.y] = level;
            }
        }
    }
}
