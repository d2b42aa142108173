using System.Collections;
using System.Linq;
using Match3Level;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// A mode complete once its items are gone: the goal is met while the last one still stands, so the level is
    /// checked again once none is left.
    /// </summary>
    public abstract class ItemsGoneMiniLogic : LevelMiniLogic
    {
        protected override IEnumerator MainRoutine()
        {
            yield return new WaitUntil(() => IsComplete);
            SessionAssistant.logic.CheckComplete();
        }
    }

    /// <summary>
    /// The colour bottles of a level: a destroyed chip of a bottle's colour pours into it, a full bottle counts
    /// and takes its next colour, and the mode is complete once every bottle has had all its colours.
    /// </summary>
    public class ColorBottleMiniLogic : ItemsGoneMiniLogic
    {
        public override void Initialize(FieldData fd)
        {
            base.Initialize(fd);
            SessionAssistant.logic.OnCollectItem = Pour;
            StartCoroutine(MainRoutine());
        }

        private bool Pour(CollectItemData data)
        {
            foreach (ColorBottle bottle in MonoSingleton<FieldAssistant>.Instance.GetCachedItems(typeof(ColorBottle)))
                if (!bottle.destroyed && bottle.ItSameColor(data.id) && !bottle.FullReserve)
                {
                    bottle.ReserveCapacity(1);
                    bottle.FillIn(1);
                    return true;
                }
            return false;
        }

        public override bool IsComplete
        {
            get { return !MonoSingleton<FieldAssistant>.Instance.HasCachedItems(typeof(ColorBottle)); }
        }
    }

    /// <summary>The honey of a level: the goal is all of it, each cleared honey counts, and the mode is complete when none is left.</summary>
    public class HoneyMiniLogic : ItemsGoneMiniLogic
    {
        public override void Initialize(FieldData fd)
        {
            base.Initialize(fd);
            var goal = System.Array.Find(SessionAssistant.logic.Collecting, g => g.id == (int)CollectItemId.Honey);
            if (goal != null)
            {
                goal.need = MonoSingleton<FieldAssistant>.Instance.GetCachedItemsCount(typeof(Honey));
                MonoSingleton<HUDController>.Instance.SetGoal(goal.id, goal.collected, goal.need);
            }
            StartCoroutine(MainRoutine());
        }

        public override bool IsComplete
        {
            get { return !MonoSingleton<FieldAssistant>.Instance.HasCachedItems(typeof(Honey)); }
        }
    }

    /// <summary>
    /// The jam of a level: jars come with the new chips, at the level's chance, until as many were born as the
    /// goal asks; a jar that reaches a collector counts, one hidden away is born again.
    /// </summary>
    public class JuiceMiniLogic : LevelMiniLogic
    {
        private int _total, _chance, _born;

        public override void Initialize(FieldData fd)
        {
            base.Initialize(fd);
            _complete = true;
            _total = fd.jam.total;
            _chance = fd.jam.chance;
            _born = MonoSingleton<FieldAssistant>.Instance.allJuices.Count;
            SlotGenerator.OnChipGenerated += OnChipGenerated;
        }

        private void OnDestroy()
        {
            SlotGenerator.OnChipGenerated -= OnChipGenerated;
            ChipSet.RemoveChip((int)CollectItemId.Jam);
        }

        private void OnChipGenerated(SlotGenerator generator)
        {
            var chip = generator.slot.GetChip();
            if (chip && chip.id == (int)CollectItemId.Jam)
                _born++;
        }

        private void Update()
        {
            bool more = _born < _total;
            if (more && !ChipSet.HasChip((int)CollectItemId.Jam))
                ChipSet.AddExtraChip((int)CollectItemId.Jam, _chance);
            else if (!more && ChipSet.HasChip((int)CollectItemId.Jam))
                ChipSet.RemoveChip((int)CollectItemId.Jam);
        }

        public int GetBornCount()
        {
            return _born;
        }

        public void AddJuiceInBubble()
        {
            _born++;
        }

        public void HideJuice(Juice juice)
        {
            _born--;
        }
    }

    /// <summary>
    /// The starred berries of a level: a few are on the board at a time, in place of plain berries, until the
    /// star goals are met.
    /// </summary>
    public class BerryWithStarMiniLogic : LevelMiniLogic
    {
        /// <summary>True when one goal counts starred berries of every colour, false when each colour has its own.</summary>
        public static bool CollectAllBerries;

        private const int OnBoard = 3;
        private int[] _colors;

        public override void Initialize(FieldData fd)
        {
            base.Initialize(fd);
            _complete = true;
            CollectAllBerries = fd.starGoal1.colorId == (int)CollectItemId.StarBerry;
            _colors = new[] { fd.starGoal1, fd.starGoal2 }.Where(g => g != null && g.colorId != (int)CollectItemId.StarBerry)
                .Select(g => g.colorId - 40).ToArray();
        }

        private void Update()
        {
            var field = MonoSingleton<FieldAssistant>.Instance;
            var needed = SessionAssistant.logic.GetNeedCollectList().Where(id => id >= 40 && id <= (int)CollectItemId.StarBerry).ToList();
            if (needed.Count == 0 || field.GetCachedItemsCount(typeof(BerryWithStar)) >= OnBoard || !MonoSingleton<SessionAssistant>.Instance.CanIWait())
                return;
            int color = CollectAllBerries || _colors.Length == 0 ? ChipSet.GetRandomBerryId() : _colors[Random.Range(0, _colors.Length)];
            var slot = field.GetRandomSlot(null, s => field.CanReplaceChip(s, true, false) && s.GetChip().id == color);
            if (!slot)
                return;
            slot.GetChip().HideChip();
            slot.SetChip(field.NewChip("BerryWithStar", color, slot.transform.position));
        }
    }

    /// <summary>The corn of a level: every few spent moves, some chips pop into bombs.</summary>
    public class BombcornMiniLogic : LevelMiniLogic
    {
        private CornSettings _corn;
        private int _lastMoves;

        public override void Initialize(FieldData fd)
        {
            base.Initialize(fd);
            _complete = true;
            _corn = fd.cornSettings;
            _lastMoves = MonoSingleton<SessionAssistant>.Instance.MovesCount;
        }

        private void Update()
        {
            int moves = MonoSingleton<SessionAssistant>.Instance.MovesCount;
            if (_lastMoves - moves < _corn.everyMoves || !MonoSingleton<SessionAssistant>.Instance.CanIWait())
                return;
            _lastMoves = moves;
            var field = MonoSingleton<FieldAssistant>.Instance;
            for (int i = 0; i < _corn.count; i++)
                field.ReplaceRandomChipToPowerup(_corn.radius + 1, s => field.CanReplaceChip(s, true, false));
        }
    }
}
