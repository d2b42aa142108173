using System;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Owns the board: builds it from the level's field, keeps the slots and the registries of live chips and
    /// items, answers queries about slots, and makes new chips.
    /// </summary>
    public class FieldAssistant : MonoSingleton<FieldAssistant>
    {
        private const string Board = "The start, and a level's board is built";

        [NonSerialized] public Field field;
        [NonSerialized] public Match3Level.FieldData fieldData;
        public float slotOffset = 0.7f;

        public List<Slot> allSlots = new List<Slot>();
        public List<SlotForChip> allSlotsForChip = new List<SlotForChip>();
        public List<Chip> allChips = new List<Chip>();
        public List<Berry> allBerries = new List<Berry>();
        public List<Bomb> allBombs = new List<Bomb>();
        public List<Rainbow> allRainbows = new List<Rainbow>();
        public List<Juice> allJuices = new List<Juice>();
        public List<Nut> allNuts = new List<Nut>();
        public List<Shovel> allShovels = new List<Shovel>();
        public List<Bubble> allBubbles = new List<Bubble>();

        private readonly Dictionary<Type, List<MonoBehaviour>> _cache = new Dictionary<Type, List<MonoBehaviour>>();

        public int FieldWidth { get { return this.field != null ? this.field.width : 0; } }
        public int FieldHeight { get { return this.field != null ? this.field.height : 0; } }

        public void CacheItem(MonoBehaviour item)
        {
            var list = ForceCachedItemsList(item.GetType());
            if (!list.Contains(item))
                list.Add(item);
        }

        public void RemoveCachedItem(MonoBehaviour item)
        {
            List<MonoBehaviour> list;
            if (_cache.TryGetValue(item.GetType(), out list))
                list.Remove(item);
        }

        /// <summary>The live list of cached items of the type, made when there is none.</summary>
        public List<MonoBehaviour> ForceCachedItemsList(Type type)
        {
            List<MonoBehaviour> list;
            if (!_cache.TryGetValue(type, out list))
                _cache[type] = list = new List<MonoBehaviour>();
            return list;
        }

        /// <summary>A copy of the cached items of the type; empty when there are none.</summary>
        public List<MonoBehaviour> GetCachedItems(Type type)
        {
            return new List<MonoBehaviour>(ForceCachedItemsList(type));
        }

        public bool HasCachedItems(Type type)
        {
            return GetCachedItemsCount(type) > 0;
        }

        public int GetCachedItemsCount(Type type)
        {
            return ForceCachedItemsList(type).Count;
        }

        public Slot GetSlot(int x, int y) { throw new NotImplementedException(Board); }
        public void CreateField(Field f, Match3Level.FieldData data) { throw new NotImplementedException(Board); }
        public void RemoveField() { throw new NotImplementedException(Board); }
        public void RemoveFieldImmediately() { throw new NotImplementedException(Board); }
        public Slot GetRandomSlot(List<Slot> except, Func<Slot, bool> filter) { throw new NotImplementedException(Board); }
        public List<Slot> GetRandomSlots(Func<Slot, bool> filter, int count) { throw new NotImplementedException(Board); }
        public Slot GetSlotAround(Slot slot, Func<Slot, bool> filter) { throw new NotImplementedException(Board); }
        public void ApplySlotsAround(Slot slot, Action<Slot> action) { throw new NotImplementedException(Board); }
        public bool IsAnyNearSlot(Slot slot, Predicate<Slot> filter) { throw new NotImplementedException(Board); }
        public List<Slot> GetSlotsForMap(int x, int y, int[,] map) { throw new NotImplementedException(Board); }
        public Chip GetNewBerry(int x, int y, Vector3 pos, int id) { throw new NotImplementedException(Board); }
        public Chip GetNewNut(int x, int y, Vector3 pos) { throw new NotImplementedException(Board); }
        public Chip GetNewJuice(int x, int y, Vector3 pos) { throw new NotImplementedException(Board); }
        public Chip GetNewShovel(int x, int y, Vector3 pos) { throw new NotImplementedException(Board); }
        public Chip GetNewLizard(int x, int y, Vector3 pos, int color) { throw new NotImplementedException(Board); }
        public Bubble GetNewBubble(int x, int y, Vector3 pos) { throw new NotImplementedException(Board); }
        public Chip GetNewBombByRadius(int x, int y, Vector3 pos, int radius) { throw new NotImplementedException(Board); }
        public Chip GetNewRainbow(int x, int y, Vector3 pos, int id) { throw new NotImplementedException(Board); }

        public bool CanMakeSwap(int x1, int y1, int x2, int y2, bool powerup) { throw new NotImplementedException("Playing moves"); }
        public bool IsChipFree(Slot slot, bool forShuffle) { throw new NotImplementedException("Playing moves"); }
        public bool IsRainbowCanSwap(Slot slot) { throw new NotImplementedException("Playing moves"); }
        public bool IsSlotLocked(Slot slot, bool withoutTransporters = false) { throw new NotImplementedException("Playing moves"); }
        public bool CanSetChip(Slot slot, bool a = false, bool b = false) { throw new NotImplementedException("Playing moves"); }
        public bool CanReplaceChip(Slot slot, bool a, bool b) { throw new NotImplementedException("Playing moves"); }

        public void SetLockAndShell(Chip chip, int x, int y, int lockPower, int shellPower) { throw new NotImplementedException("Board items and creatures react to play"); }

        public Slot GetRandomSlotToReplaceChip() { throw new NotImplementedException("Boosters, the energy meter and extra goods"); }
        public void ReplaceRandomChipToPowerup(int level, Predicate<Slot> filter) { throw new NotImplementedException("Boosters, the energy meter and extra goods"); }
        public void ReplaceRandomChipToRainbow(Predicate<Slot> filter) { throw new NotImplementedException("Boosters, the energy meter and extra goods"); }
        public void AddPowerupWithDelay(int x, int y, int level, float delay = 0f) { throw new NotImplementedException("Boosters, the energy meter and extra goods"); }
    }
}
