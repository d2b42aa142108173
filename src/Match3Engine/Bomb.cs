using System;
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

        private void Awake()
        {
            _chip = GetComponent<Chip>();
        }

        public override Chip GetChip()
        {
            return _chip;
        }
    }
}
