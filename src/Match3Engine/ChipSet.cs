using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// The chips new ones are drawn from: the level's fruits with their weights, and extra chips (nuts) each
    /// drawn first with its own chance in percent.
    /// </summary>
    public static class ChipSet
    {
        public enum ChipId
        {
            ChipIdXmas_Nut = 6
        }

        private static readonly List<KeyValuePair<int, float>> _chips = new List<KeyValuePair<int, float>>();
        private static readonly List<KeyValuePair<int, int>> _extra = new List<KeyValuePair<int, int>>();

        public static void Clear()
        {
            _chips.Clear();
            _extra.Clear();
        }

        public static void AddChip(int id, float probability)
        {
            _chips.Add(new KeyValuePair<int, float>(id, probability));
        }

        public static void AddExtraChip(int id, int chance)
        {
            _extra.Add(new KeyValuePair<int, int>(id, chance));
        }

        public static void RemoveChip(int id)
        {
            _chips.RemoveAll(c => c.Key == id);
            _extra.RemoveAll(c => c.Key == id);
        }

        public static bool HasChip(int id)
        {
            return _chips.Exists(c => c.Key == id) || _extra.Exists(c => c.Key == id);
        }

        /// <summary>A fruit id drawn by the fruits' weights.</summary>
        public static int GetRandomBerryId()
        {
            float total = 0;
            foreach (var c in _chips)
                total += c.Value;
            float r = Random.value * total;
            foreach (var c in _chips)
            {
                if (r < c.Value)
                    return c.Key;
                r -= c.Value;
            }
            return _chips.Count > 0 ? _chips[_chips.Count - 1].Key : 0;
        }

        /// <summary>The id of a new chip: an extra chip by its chance, else a fruit.</summary>
        public static int GetNewChipId()
        {
            foreach (var e in _extra)
                if (Random.Range(0, 100) < e.Value)
                    return e.Key;
            return GetRandomBerryId();
        }
    }
}
