using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// A radius bomb: matched, swapped or hit, it explodes the cells within its radius. Mixed with another
    /// bomb it takes the mix's shape (ExplosionMix).
    /// </summary>
    public class Bomb : ChipBehaviour
    {
        /// <summary>Cell offsets {dx, dy} a bomb of radius r reaches: the cells within (r + 1) * 1.06.</summary>
        public static readonly int[][,] explosionMap = { Radial(0), Radial(1), Radial(2), Radial(3), Radial(4) };

        /// <summary>Offsets of the mixed blasts of the 1/0 and 2/1 pairs.</summary>
        public static readonly int[][,] mixExplosionMap = { Radial(1), Radial(2) };

        public int Radius;
        public int Energy = 1;
        [NonSerialized] public int Charge;
        [NonSerialized] public BoostManager.ExplosionMixType ExplosionMix = BoostManager.ExplosionMixType.None;

        private Chip _chip;

        private static int[,] Radial(int radius)
        {
            int reach = radius + 1;
            float limit = Mathf.Pow(reach * 1.06f, 2);
            var cells = new List<int[]>();
            for (int dx = -reach; dx <= reach; dx++)
                for (int dy = -reach; dy <= reach; dy++)
                    if (dx * dx + dy * dy <= limit)
                        cells.Add(new[] { dx, dy });
            var map = new int[cells.Count, 2];
            for (int i = 0; i < cells.Count; i++)
            {
                map[i, 0] = cells[i][0];
                map[i, 1] = cells[i][1];
            }
            return map;
        }

        private int _birth;

        private void Awake()
        {
            _chip = GetComponent<Chip>();
        }

        public override void OnPoolExit()
        {
            base.OnPoolExit();
            _chip.powerup = Chip.PowerupType.Bomb;
            _chip.PlayAnimation("Appear");
            Energy = 1;
            Charge = 0;
            ExplosionMix = BoostManager.ExplosionMixType.None;
            _birth = MonoSingleton<SessionAssistant>.Instance.EventCount;
            MonoSingleton<FieldAssistant>.Instance.allBombs.Add(this);
        }

        public override void OnPoolEnter()
        {
            base.OnPoolEnter();
            StopAllCoroutines();
            matching = false;
            MonoSingleton<FieldAssistant>.Instance.allBombs.Remove(this);
        }

        private void OnDestroy()
        {
            if (MonoSingleton<FieldAssistant>.HasInstance)
                MonoSingleton<FieldAssistant>.Instance.allBombs.Remove(this);
        }

        /// <summary>
        /// The blast: its own cell at once, the cells of its radius (or of its mix) one after another by
        /// distance. A bomb is not set off in the event that made it.
        /// </summary>
        private IEnumerator DestroyChipFunction()
        {
            if (_birth == MonoSingleton<SessionAssistant>.Instance.EventCount || !_chip.parentSlot)
            {
                _chip.destroing = false;
                yield break;
            }
            matching = true;
            int r = Mathf.Clamp(Radius, 0, 4);
            _chip.PlayAnimation("Destroy");
            MonoSingleton<AudioAssistant>.Instance.Shot(Constants.BombCrushSounds[r]);
            MonoSingleton<PoolManager>.Instance.BombCrushEffect_Pools[r].GetObject().Spawn(null, transform.position);
            MonoSingleton<PoolManager>.Instance.BombBlotEffect_Pools[r].GetObject().Spawn(null, transform.position);

            var slot = _chip.parentSlot.slot;
            var slots = new List<BoostManager.SlotDistance>();
            if (ExplosionMix == BoostManager.ExplosionMixType.None)
                BoostManager.GetExplosionMapForBomb(slot.x, slot.y, Radius, slots);
            else
                BoostManager.GetExplosionMapForMix(ExplosionMix, slot.x, slot.y, slots);
            _chip.ParentRemove();
            slot.ProcessExplode();
            foreach (var s in slots)
                if (s.slot != slot)
                    s.slot.Invoke("ProcessExplode", 0.05f * s.distance);
            MonoSingleton<AnimationAssistant>.Instance.Explode(transform.position, Radius + 1, 15f, 0.2f);
            SessionAssistant.logic.CollectEnergy(Energy, this);

            yield return new WaitForSeconds(0.35f);
            matching = false;
            Despawn();
        }

        public override Chip GetChip()
        {
            return _chip;
        }
    }
}
