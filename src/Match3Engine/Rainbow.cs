/*
 * Rainbow is a powerup chip that, once activated with a chip id, gathers every slot holding a chip
 * or bubble of that id. It strikes those slots one by one with lightning, ordered by angle around
 * its own slot. It then matches them together with its own slot and despawns. ActivateForChip
 * targets the chip now in its previous slot, while DestroyLikeBomb targets its own id, skips the
 * per-slot strikes and may award tournament points. During the routine its own slot's waitChip and
 * its matching flag stay true. The targeted chips are held match-locked until just before
 * ProcessMatch runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Rainbow : ChipBehaviour
    {
        public SpriteRenderer Sr;
        public float LightningBornDelay = 0.1f;
        public float LightningLifeTime = 1f;
        public Color LightningColor = Color.white;

        /// <summary>
        /// The chip id the current activation targets, set just before the routine starts.
        /// </summary>
        private int _actId;

        /// <summary>
        /// EventCount at spawn. ActivateForChip refuses to fire while the count is unchanged, so a
        /// rainbow cannot go off in the same event it appeared.
        /// </summary>
        private int birth;
        private Chip _chip;
        private bool _destroyLikeBomb;

        private void Awake()
        {
            if (!Sr) Sr = GetComponentInChildren<SpriteRenderer>();
            _chip = GetComponent<Chip>();
            _chip.powerup = Chip.PowerupType.Rainbow;
        }

        private void OnEnable()
        {
            // Cleared on every enable so that a pooled instance does not keep bomb mode from its
            // previous use.
            _destroyLikeBomb = false;
        }

        private void OnDestroy()
        {
            matching = false;
            if (MonoSingleton<FieldAssistant>.HasInstance) MonoSingleton<FieldAssistant>.Instance.allRainbows.Remove(this);
        }

        public override Chip GetChip()
        {
            return _chip;
        }

        public override void OnPoolEnter()
        {
            base.OnPoolEnter();
            // Stops an activation still in progress so that it does not keep running on a pooled
            // object.
            StopAllCoroutines();
            matching = false;
            _chip.StopAnimation();
            MonoSingleton<FieldAssistant>.Instance.allRainbows.Remove(this);
        }

        public override void OnPoolExit()
        {
            base.OnPoolExit();
            birth = MonoSingleton<SessionAssistant>.Instance.EventCount;
            _chip.lockMatch = true;
            _chip.lockReplace = true;
            // Spawns destroy-locked, so ActivateForChip declines until other code clears
            // lockDestroy.
            _chip.lockDestroy = true;
            _chip.PlayAnimation("Appear");
            _chip.PlayAnimation("Idle", true);
            MonoSingleton<FieldAssistant>.Instance.allRainbows.Add(this);
        }

        public void ActivateForChip(Chip other)
        {
            // Fires only if it is not destroy-locked, the event count has moved since spawn, and
            // the partner exists, sits in a slot and is not a bonus. Otherwise destroing is
            // cleared and the rainbow remains.
            if (!_chip.lockDestroy && birth != MonoSingleton<SessionAssistant>.Instance.EventCount && other && other.parentSlot && !other.bonus)
            {
                ActivateForChipsById(other.id);
            }
            else
            {
                _chip.destroing = false;
            }
        }

        public void ActivateForChipsById(int id)
        {
            _actId = id;
            _chip.destroing = true;
            StartCoroutine(ActivateForChipsRoutine());
        }

        private IEnumerator ActivateForChipsRoutine()
        {
            // Without a slot there is no centre for the strikes, so it simply despawns.
            if (_chip.parentSlot == null)
            {
                Despawn();
                yield break;
            }

            var s = _chip.parentSlot.slot;
            // Marking its own slot waitChip also keeps that slot out of the scan below. The slot
            // is added back explicitly before matching.
            s.waitChip = true;
            matching = true;

            _chip.ParentRemove();

            var sx = s.x;
            var sy = s.y;

            var wait_sound = new WaitForSeconds(0.5f);
            // With the default LightningLifeTime of 1 this is 0.5 s, so wait_sound plus wait_fade
            // together span the lightning lifetime.
            var wait_fade = new WaitForSeconds(LightningLifeTime - 0.5f);
            var wait_born = new WaitForSeconds(LightningBornDelay);

            // Iterates over arrays taken now, so changes to the field's lists during the yields do
            // not disturb the scan.
            var allChips = MonoSingleton<FieldAssistant>.Instance.allChips.ToArray();
            var allBubbles = MonoSingleton<FieldAssistant>.Instance.allBubbles.ToArray();
            var matchChips = new Dictionary<Chip, bool>();
            var slotList = new List<Slot>();
            var defeatList = new List<EffectBase>();
            var prevAnims = new Dictionary<Chip, string>();

            // Slots that are waiting, blocked or under honey are skipped. Snail slots are still
            // struck, but their chips are not match-locked.
            foreach (var c in allChips)
                if (c.id == _actId && c.parentSlot && c.parentSlot.slot && !c.parentSlot.slot.waitChip && !c.parentSlot.slot.GetBlock() && !c.parentSlot.slot.GetHoney())
                {
                    slotList.Add(c.parentSlot.slot);

                    if (!c.parentSlot.slot.GetSnail())
                    {
                        // Stores each chip's original lockMatch and locks it, so the chip is not
                        // matched elsewhere before the final ProcessMatch.
                        matchChips.Add(c, c.lockMatch);
                        c.lockMatch = true;
                    }
                }

            foreach (var bubble in allBubbles)
                if (bubble && !bubble.insiderEmpty && bubble.GetChip().id == _actId && bubble.GetChip().parentSlot && bubble.GetChip().parentSlot.slot)
                    slotList.Add(bubble.GetChip().parentSlot.slot);

            // Sorts descending by the unsigned angle from straight up. For example, a slot
            // directly below (180°) comes before one to the right (90°), which comes before one
            // above (0°). Left and right mirror positions tie, and differences under 1° compare
            // equal after the int cast.
            slotList.Sort((a, b) => (int) (Vector2.Angle(Vector2.up, new Vector2(b.x - sx, b.y - sy)) - Vector2.Angle(Vector2.up, new Vector2(a.x - sx, a.y - sy))));

            if (!_destroyLikeBomb)
                foreach (var slot in slotList)
                {
                    defeatList.Add(MonoSingleton<PoolManager>.Instance.RainbowChipsDefeatEffect_Pool.GetObject().Spawn(null, slot.transform.position));
                    var anim = !slot.GetChip() ? null : slot.GetChip().GetAnimation();
                    if (anim)
                    {
                        // Remembers only the first animation seen for a chip, or null if nothing
                        // is playing, so it can be restored after the Defeat animation.
                        if (!prevAnims.ContainsKey(slot.GetChip())) prevAnims.Add(slot.GetChip(), !anim.isPlaying ? null : Utils.GetCurrAnimationName(anim));

                        slot.GetChip().PlayAnimation("Defeat");
                    }

                    MonoSingleton<AudioAssistant>.Instance.Shot("TileCharge");

                    var lightning = MonoSingleton<PoolManager>.Instance.RainbowLightning_Pool.GetObject().Spawn(null, transform.position, slot.transform.position);
                    // If the pool yields no lightning, that slot gets neither the delay nor the
                    // snail hit.
                    if (!lightning) continue;

                    lightning.Invoke("FadeOut", LightningLifeTime);
                    yield return wait_born;
                    if (slot.GetSnail()) slot.GetSnail().ProcessExplodeIn();
                }

            // Snail slots were already hit through ProcessExplodeIn in the strike loop and must not
            // be matched again; a bomb-style blast skips that loop, so it matches them.
            if (!_destroyLikeBomb)
                slotList.RemoveAll(x => x.GetSnail());
            // These effects, the single energy point and the simple Rainbow collect happen in both
            // the strike mode and the bomb mode.
            MonoSingleton<PoolManager>.Instance.RainbowCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            SessionAssistant.logic.CollectEnergy(1, this);

            var collectData = new CollectItemData();
            collectData.id = (int)CollectItemId.Rainbow;
            collectData.bornPos = transform.position;
            collectData.item = transform;
            collectData.simple = true;
            SessionAssistant.logic.Collect(collectData);

            yield return wait_sound;
            MonoSingleton<AudioAssistant>.Instance.Shot("RainbowCrush");
            yield return wait_fade;

            // Its own slot is matched last together with the targets, since the scan excluded it.
            slotList.Add(s);

            foreach (var effect in defeatList)
            {
                effect.Despawn();
            }

            // Restores the saved locks before matching. The null check skips chips that have
            // already been destroyed.
            foreach (var v in matchChips)
                if (v.Key != null)
                    v.Key.lockMatch = v.Value;

            // Runs ProcessMatch on every gathered slot, plus its own slot added above.
            foreach (var slot in slotList) slot.ProcessMatch();

            foreach (var kv in prevAnims)
            {
                // Only chips that survived and are not being destroyed get their earlier animation
                // back. A null name means the chip was idle, so its animation is stopped instead.
                if (!kv.Key || kv.Key.destroing) continue;

                if (string.IsNullOrEmpty(kv.Value))
                    kv.Key.StopAnimation();
                else
                    kv.Key.PlayAnimation(kv.Value);
            }

            s.waitChip = false;
            matching = false;
            
            if (_destroyLikeBomb)
            {
                var points = 0;

                // In bomb mode, points are awarded only when the player is ready for tournaments.
                // They are multiplied by 1.5 when isExplodeAnotherBomb is set and the game is not
                // finished, for example 100 becomes 150. An active x3 score is consumed here and
                // passed to the match-3 window.
                if (MonoSingleton<GameController>.Instance.IsUserReadyForTournaments())
                {
                    points = BoostManager.GetExplosionPoints(BoostManager.ExplosionMixType.None, 4, SessionAssistant.logic.EndTPointsMultiplier);
                    if (_chip.isExplodeAnotherBomb && !SessionAssistant.logic.IsFinished)
                        points = (int) (points * 1.5f);
                    FlyingElementAnimType flyingAnimType = MonoSingleton<HUDController>.Instance.GetEnergyBar().IsX3ScoreActive ?  FlyingElementAnimType.chain_plus_tourpoint_x3 : FlyingElementAnimType.chain_plus_tourpoint;
                    SessionAssistant.logic.AddTournamentPoints(points, transform.position + new Vector3(0, 0, 90), flyingAnimType);
                    _chip.isExplodeAnotherBomb = false;

                    if (MonoSingleton<HUDController>.Instance.GetEnergyBar().IsX3ScoreActive)
                    {
                        MonoSingleton<HUDController>.Instance.GetEnergyBar().IsX3ScoreActive = false;
                        UIMainController.Instance.GetWindow<UIMatch3Window>("Match3Window").ProcessX3TPoints(points, 0.5f);
                    }
                }
                // Cleared even when no tournament points were awarded.
                _chip.isExplodeAnotherBomb = false;
            }

            Despawn();
        }

        private void DestroyChipFunction()
        {
            // Activates against whichever chip now sits in the slot this rainbow came from. With
            // no previous slot, the destroy is cancelled.
            if (_chip.prevSlot)
                ActivateForChip(_chip.prevSlot.GetChip());
            else
                _chip.destroing = false;
        }

        public void DestroyLikeBomb()
        {
            // Targets its own id, and the flag suppresses the per-slot lightning loop.
            _destroyLikeBomb = true;
            ActivateForChipsById(_chip.id);
        }
    }
}
