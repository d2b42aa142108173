/*
 * Runs the lizard mechanic: lizards spawn from lizard holes, climb one slot after each move, and
 * the level fails when one of them can leave the top of the field. Initialize reads the level
 * settings, counts the lizards already present and starts MainRoutine only when the field has
 * holes. MainRoutine polls SessionAssistant.MovesCount every frame. When the count drops, a move
 * was made, so once the field settles each lizard is swapped with the slot above it; when the
 * count rises, the spawn bookkeeping is shifted. ForceFailLevel pauses play and opens the run-away
 * window, and MoveLizardsDown clears the failure and pushes lizards back down so the loop resumes.
 */
using UnityEngine;
using System.Collections;
using Match3Level;
using System.Collections.Generic;

namespace Match3Engine
{
    public class LizardMiniLogic : LevelMiniLogic
    {
        /// <summary>
        /// _bornMoves is how many moves must pass after Initialize before the first spawn;
        /// _rebornMoves is the number of moves that must be exceeded since the last spawn before
        /// lizards spawn again.
        /// </summary>
        int _bornMoves;
        int _rebornMoves;
        int _maxOnField;
        /// <summary>
        /// _total is the level's lizard target and _bornCount counts the lizards placed so far;
        /// spawning stops once the two are equal.
        /// </summary>
        int _total;
        int _bornCount;
        /// <summary>
        /// _prevMovesCount is the moves value seen on the previous loop pass, and
        /// _lastBornMovesCount is the moves value at the latest spawn.
        /// </summary>
        int _prevMovesCount;
        int _lastBornMovesCount;
        int _initMovesCount;

        /// <summary>
        /// Seconds each swap animation lasts; 0.25 s in, a chip is drawn halfway between its start
        /// slot and its end slot.
        /// </summary>
        float swapDuration = 0.5f;

        /// <summary>
        /// _cachedLizardList is read by Count as the number of lizards on the field.
        /// _cachedLizardHoleList is set only when holes exist, and MainRoutine exits at once while
        /// it is null.
        /// </summary>
        List<MonoBehaviour> _cachedLizardHoleList;
        List<MonoBehaviour> _cachedLizardList;

        public int NeedCollectCount
        {
            get
            {
                return _total;
            }
        }

        public override void Initialize(FieldData fd)
        {
            base.Initialize(fd);

            // IsComplete reports true as soon as Initialize runs; this rule ends a level only by
            // failing it.
            _complete = true;

            // Mathf.Min caps the first-spawn wait at one move: a setting of 3 gives 1, and a
            // setting of 0 gives 0, so the first spawn follows as soon as the field settles.
            _bornMoves = Mathf.Min(1, fd.lizardSettings.bornMovesCount);
            _rebornMoves = 0;
            _maxOnField = fd.lizardSettings.maxOnField;
            _total = fd.lizardSettings.squidLevelTarget;
            _prevMovesCount = SessionAssistant.Instance.MovesCount;

            // проверяем наличие уже какой кол-во ящериц на поле
            _cachedLizardList = FieldAssistant.Instance.ForceCachedItemsList(typeof(Lizard));
            // Lizards the level places count toward the total, so with a target of 5 and 2 already
            // present, only 3 more can spawn unless HideLizard lowers the count.
            _bornCount = _cachedLizardList.Count;
            _initMovesCount = SessionAssistant.Instance.MovesCount;

            // есть норы для ящериц
            if (FieldAssistant.Instance.HasCachedItems(typeof(LizardHole)))
            {

                _cachedLizardHoleList = FieldAssistant.Instance.GetCachedItems(typeof(LizardHole));

                StartCoroutine(MainRoutine());
            }
        }

        /// <summary>
        /// Lowering the spawned count for a non-null lizard lets one more lizard spawn later toward
        /// the total.
        /// </summary>
        public void HideLizard(Lizard lizard)
        {
            if (lizard)
                _bornCount--;
        }

        public override void ResetAll()
        {
            base.ResetAll();

            _rebornMoves = 0;
            _maxOnField = 0;
            _total = 0;
            _bornCount = 0;
            _prevMovesCount = 0;
        }

        protected override IEnumerator MainRoutine()
        {
            if (_cachedLizardHoleList == null)
                yield break;

            // ждем рух счетчика ходов
            while (_initMovesCount - SessionAssistant.Instance.MovesCount < _bornMoves)
            {
                // Polled once per frame. Example: started at 20 moves with _bornMoves 1, the wait
                // ends when MovesCount reaches 19.
                yield return null;
            }

            // These wait objects are built once and reused on every pass; waitWhileLizardsMoving
            // holds while any lizard is moving, has no parent slot or is being destroyed.
            var wait_300 = new WaitForSeconds(0.3f);
            var wait_canWait100 = new Utils.WaitWhile(SessionAssistant.Instance.CanIWait, 0.1f);
            var waitWhileLizardsMoving = new UnityEngine.WaitWhile(() => { return HasMovingLizards(); });

            // ждем что-бы никто не двигался
            yield return wait_canWait100;

            // пускаем наколько ящериц на поле, сколько можно выпустить
            AddLizardOnField(Mathf.Min(_maxOnField - _cachedLizardList.Count, _total - _bornCount));

            // The first spawn above fills the free room on the field up to the remaining quota: a
            // max of 3 with 1 present and 4 left gives min(2, 4) = 2. This loop then runs once per
            // frame for the life of the coroutine.
            while (true)
            {
                // проиграли
                if (_failed)
                {
                    // While failed, the loop only idles and does not track moves, until
                    // MoveLizardsDown clears _failed.
                    yield return null;
                    continue;
                }

                // нет ходов
                if (SessionAssistant.Instance.MovesCount <= 0)
                    yield return null;

                // отслеживаем смещение игрого поля
                if (SessionAssistant.Instance.MovesCount > _prevMovesCount)
                {
                    // A rise in MovesCount keeps the gap since the last spawn. Example: last spawn
                    // at 10 with a previous value of 8 (gap 2); a new value of 13 sets
                    // _lastBornMovesCount to 15, so the spawn check still sees 15 - 13 = 2.
                    int removed = _lastBornMovesCount - _prevMovesCount;

                    _prevMovesCount = SessionAssistant.Instance.MovesCount;

                    _lastBornMovesCount = _prevMovesCount + removed;
                }
                else
                // фишку соберали
                if (SessionAssistant.Instance.MovesCount < _prevMovesCount)
                {
                    // The new value is stored first, so this branch runs once per move.
                    _prevMovesCount = SessionAssistant.Instance.MovesCount;

                    // ждем рух фишек, что ( возможно ) сбросят фишку
                    yield return wait_300;

                    // ждем что-бы комбинации отработали
                    yield return wait_canWait100;

                    // заморозка процесса, для поиска перехода
                    // обработает анимаций, и завешение их обработчиком
                    SessionAssistant.Instance.Animate(1);
                    // Both counters stay raised until the matching releases after the lizard loop.
                    // Each swap coroutine raises Animate itself before its first yield, so the
                    // count never falls back between starting a swap and animating it.
                    SessionAssistant.Instance.Matching(1);

                    // ждем пока ящерицы будут двигаться под игровым полем
                    yield return waitWhileLizardsMoving;

                    // Each lizard climbs at most one slot per move. A lizard is skipped when its
                    // own slot or the slot above is mid-swap (waitChip) or locked. A regular chip
                    // above is swapped down; a lizard above is left alone. The slot of a missing,
                    // Empty-type or dying chip is simply taken unless it holds Water.
                    foreach (Lizard lizard in _cachedLizardList)
                    {
                        if (lizard.GetChip().destroing)
                            continue;

                        Slot lslot = lizard.GetChip().parentSlot.slot;
                        Slot sb = lslot.topSlot;

                        if (lslot.waitChip)
                            continue;

                        if (sb && !sb.waitChip &&
                            !FieldAssistant.Instance.IsSlotLocked(sb, false))
                        {
                            var sbChip = sb.GetChip();
                            if (sbChip && !sbChip.destroing && sbChip.chipType != "Empty")
                            {
                                if (sbChip.GetComponent<Lizard>() == null)
                                    StartCoroutine(SwapTwoItems(lizard, sbChip));
                            }
                            else
                            {
                                if (sb.GetComponentInChildren<Water>() == null)
                                    StartCoroutine(SwapOneItem(lizard, sb));
                            }
                        }
                    }

                    // Released in the reverse order from how they were raised.
                    SessionAssistant.Instance.Matching(-1);
                    SessionAssistant.Instance.Animate(-1);

                    // Escape is checked twice, now and again after CanIWait reports true, so only
                    // a position that still allows escape after the field settles fails the level.
                    if (HasCanRunAwayLizards())
                    {
                        yield return new UnityEngine.WaitWhile(() => { return !SessionAssistant.Instance.CanIWait(); });

                        if (HasCanRunAwayLizards())
                            ForceFailLevel();
                    }
                }

                // можно выпустить ящериц
                if (_bornCount < _total && _cachedLizardList.Count < _maxOnField)
                {
                    // Example: with _rebornMoves 0, a last spawn at 20 and 19 moves left, 20 - 19
                    // = 1 > 0, so new lizards are placed.
                    if ((_lastBornMovesCount - SessionAssistant.Instance.MovesCount) > _rebornMoves)
                    {
                        // Example: a max of 3 on the field with 1 present, and a total of 10 with
                        // 9 born, gives min(2, 1) = 1.
                        int needLizards = Mathf.Min(_maxOnField - _cachedLizardList.Count, _total - _bornCount);

                        // ждем что-бы никто не двигался
                        yield return wait_canWait100;

                        // добавляем ящериц
                        AddLizardOnField(needLizards);
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Стоят ли фишки, что можно сбежать.
        /// </summary>
        bool HasCanRunAwayLizards()
        {
            // A lizard can escape when the slot straight above it is absent and no slot exists
            // anywhere higher in its column. With FieldHeight 9, a lizard at y 8 with no slot at 9
            // escapes; one at y 5 with no slot at 6 but a slot at 8 does not.
            foreach (Lizard lz in _cachedLizardList)
            {
                if (lz.GetChip().destroing)
                    continue;

                var lslot = lz.GetChip().parentSlot.slot;
                var sb = FieldAssistant.Instance.GetSlot(lslot.x, lslot.y + 1);

                // есть свободное место над ящерицо
                if (!sb)
                {
                    // не последняя линия
                    if (lslot.y + 2 <= FieldAssistant.Instance.FieldHeight)
                    {
                        bool hasTopFieldChips = false;

                        for (int y = (lslot.y + 2); y <= FieldAssistant.Instance.FieldHeight; y++)
                        {
                            if (FieldAssistant.Instance.GetSlot(lslot.x, y))
                            {
                                hasTopFieldChips = true;
                                break;
                            }
                        }

                        // слоты игрового поля на верхней линии свободны
                        if (!hasTopFieldChips)
                            return true;
                    }
                    // последняя линия
                    else
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Проиграть уровень.
        /// </summary>
        void ForceFailLevel()
        {
            // The guard makes repeated calls harmless: the routine and the window start once per
            // failure, until MoveLizardsDown resets the flag.
            if (_failed)
                return;

            _failed = true;

            StartCoroutine(ForceFailLevelRoutine());
        }

        IEnumerator ForceFailLevelRoutine()
        {
            SessionAssistant.Instance.PauseSession();

            yield return new WaitForSeconds(0.5f);

            var w = UIMainController.Instance.GetWindow<UILizardRunAwayWindow>("LizardRunAway");
            w.SetData(SessionAssistant.logic.Collecting);
            w.OpenWindow();
        }

        public void MoveLizardsDown(int steps)
        {
            // Clearing _failed lets MainRoutine resume its normal pass on the next frame.
            _failed = false;
            // A target slot whose chip id is in the need-collect list is never chosen.
            var needCollectList = SessionAssistant.logic.GetNeedCollectList(true);

            // для каждой фишки-ящерицы ставим в очередь на смещение вниз
            foreach (Lizard lz in _cachedLizardList)
            {
                // пропускаем фишки, что в процессе уничтожения
                if (lz.GetChip().destroing)
                    continue;

                Slot lslot = lz.GetChip().parentSlot.slot;
                Slot sb = null;

                // Scans 1 to steps slots below and keeps the farthest one that passes, even past
                // slots that fail: with steps 3, if y-1 passes, y-2 fails and y-3 passes, the
                // lizard goes to y-3.
                for (int i = 1; i <= steps; i++)
                {
                    Slot t = FieldAssistant.Instance.GetSlot(lslot.x, lslot.y - i);

                    if (t && FieldAssistant.Instance.CanReplaceChip(t, true, false) && !needCollectList.Contains(t.GetChip().id))
                        sb = t;
                }

                // ящерица вырвалась на свободу, ставим ее на смещение
                if (sb)
                    StartCoroutine(SwapOneItem(lz, sb, true));
            }
        }

        bool HasMovingLizards()
        {
            foreach (Lizard lz in _cachedLizardList)
            {
                // A lizard with no parent slot, or one being destroyed, counts as moving, so waits
                // built on this hold until such lizards are settled.
                if (lz.GetChip().move || lz.GetChip().parentSlot == null || lz.GetChip().destroing)
                    return true;
            }

            return false;
        }

        void AddLizardOnField(int count)
        {
            // The cached hole list is copied, because each picked hole is removed from the working
            // list.
            var tempLocHolleList = FieldAssistant.Instance.GetCachedItems(typeof(LizardHole));
            var locHoleList = new List<MonoBehaviour>(tempLocHolleList);

            // Both passes skip any hole whose current chip has lockReplace set or has an id from
            // the need-collect list.
            var needCollectList = SessionAssistant.logic.GetNeedCollectList(true);

            List<LizardHole> locHoleRet = new List<LizardHole>();

            // Pick a random hole and remove it each time, so each hole is tried once, until count
            // holes are chosen.
            for (int i = locHoleList.Count - 1; i >= 0 && locHoleRet.Count < count; i--)
            {
                int r = Random.Range(0, locHoleList.Count);
                LizardHole l = locHoleList[r] as LizardHole;

                locHoleList.RemoveAt(r);

                // The first pass takes only holes without the plus flag.
                if (l.plus)
                    continue;

                if (l.GetChip())
                {
                    if (l.GetChip().lockReplace)
                        continue;

                    if (needCollectList.Contains(l.GetChip().id))
                        continue;
                }

                locHoleRet.Add(l);

                if (locHoleRet.Count >= count)
                    break;
            }

            // If the first pass found too few holes, a second pass over a fresh copy takes only
            // plus-flagged holes. The two passes use opposite flags, so no hole is chosen twice. A
            // count of zero or less picks nothing.
            if (locHoleRet.Count < count)
            {
                locHoleList.Clear();
                locHoleList.AddRange(tempLocHolleList);

                for (int i = locHoleList.Count - 1; i >= 0; i--)
                {
                    int r = Random.Range(0, locHoleList.Count);
                    LizardHole l = locHoleList[r] as LizardHole;

                    locHoleList.RemoveAt(r);

                    if (!l.plus)
                        continue;

                    if (l.GetChip())
                    {
                        if (l.GetChip().lockReplace)
                            continue;

                        if (needCollectList.Contains(l.GetChip().id))
                            continue;
                    }

                    locHoleRet.Add(l);

                    if (locHoleRet.Count >= count)
                        break;
                }
            }

            for (int i = 0; i < locHoleRet.Count; i++)
            {
                // A hole color of -1 means a random berry id. A non-negative firstColor overrides
                // the color once and is then set to -1, so only the first lizard from that hole
                // uses it.
                int color = (locHoleRet[i].color == -1) ? ChipSet.GetRandomBerryId() : locHoleRet[i].color;
                Slot sb = locHoleRet[i].slot;

                if (locHoleRet[i].firstColor >= 0)
                {
                    color = locHoleRet[i].firstColor;
                    locHoleRet[i].firstColor = -1;
                }

                // Any chip already in the hole's slot is hidden before the lizard is created
                // there.
                if (sb.GetChip())
                    sb.GetChip().HideChip();

                // функция сама проверяет, есть ли чипс под слотом
                FieldAssistant.Instance.GetNewLizard(sb.x, sb.y, sb.transform.position, color);

                // Each spawn stamps the moves value that the spawn check in MainRoutine counts
                // from.
                _lastBornMovesCount = SessionAssistant.Instance.MovesCount;
                _bornCount++;
            }
        }

        /// <summary>
        /// Swaps a lizard with the chip above it by animating both chips over swapDuration, then
        /// reassigning their slots. A chip destroyed mid-swap is neither moved further nor
        /// assigned.
        /// </summary>
        IEnumerator SwapTwoItems(Lizard l, Chip b)
        {
            Chip a = l.GetChip();

            if (!a || !b)
                yield break;

            // This returns before Animate is raised; on every later exit, Animate is lowered
            // again.
            if (a.parentSlot.slot.locked || b.parentSlot.slot.locked)
                yield break;

            SessionAssistant.Instance.Animate(1);

            var slotA = a.parentSlot;
            var slotB = b.parentSlot;

            if (!slotA || !slotB)
            {
                SessionAssistant.Instance.Animate(-1);
                yield break;
            }

            var posA = slotA.transform.position;
            var posB = slotB.transform.position;

            // waitChip on both slots makes MainRoutine skip them until the swap finishes.
            slotA.slot.waitChip = true;
            slotB.slot.waitChip = true;

            float progress = 0;

            while (progress < swapDuration)
            {
                if (a != null && !a.destroing)
                    a.transform.position = Vector3.Lerp(posA, posB, progress / swapDuration);

                if (b != null && !b.destroing)
                    b.transform.position = Vector3.Lerp(posB, posA, progress / swapDuration);

                // Stops animating early once both chips are gone or dying.
                if ((a == null || a.destroing) &&
                    (b == null || b.destroing))
                    break;

                progress += Time.deltaTime;
                yield return null;
            }

            if (a != null && !a.destroing)
            {
                a.transform.position = posB;
                a.movementID = SessionAssistant.Instance.GetMovementID();
            }

            if (b != null && !b.destroing)
            {
                b.transform.position = posA;
                b.movementID = SessionAssistant.Instance.GetMovementID();
            }

            slotA.slot.waitChip = false;
            slotB.slot.waitChip = false;

            // Slots are reassigned crosswise only for chips that survived.
            if (!a.destroing)
                slotB.SetChip(a);

            if (!b.destroing)
                slotA.SetChip(b);

            // Animate is lowered, and EventCount raised, once for each swap that passed the lock
            // checks.
            SessionAssistant.Instance.Animate(-1);

            SessionAssistant.Instance.EventCount++;
        }

        /// <summary>
        /// Moves a lizard alone into slot sb. With hideChip set, any chip already in sb is hidden
        /// before the lizard takes its place, as MoveLizardsDown requests.
        /// </summary>
        IEnumerator SwapOneItem(Lizard l, Slot sb, bool hideChip = false)
        {
            Chip a = l.GetChip();

            if (!a || !sb)
                yield break;

            if (a.parentSlot.slot.locked || FieldAssistant.Instance.IsSlotLocked(sb, false))
                yield break;

            // Marking sb as waiting before the animation keeps MainRoutine from picking it as the
            // target for another lizard in the meantime.
            sb.waitChip = true;
            SessionAssistant.Instance.Animate(1);

            var slotA = a.parentSlot;
            SlotForChip slotB = sb.GetComponent<SlotForChip>();

            var posA = slotA.transform.position;
            var posB = sb.transform.position;

            float progress = 0;

            while (progress < swapDuration)
            {
                if (a == null || a.destroing)
                    break;

                // что-бы фишка не двигалась отдельно
                // а двигалась полем
                if (FieldCamera.Instance.IsFieldMoving())
                {
                    a.transform.position = posB;
                    progress = swapDuration;
                    break;
                }
                else
                    a.transform.position = Vector3.Lerp(posA, posB, progress / swapDuration);

                progress += Time.deltaTime;
                yield return null;
            }

            if (a != null && !a.destroing)
            {
                a.transform.position = posB;
                a.movementID = SessionAssistant.Instance.GetMovementID();
            }

            sb.waitChip = false;

            if (hideChip && slotB.GetChip())
                slotB.GetChip().HideChip();

            if (!a.destroing)
                slotB.SetChip(a);

            SessionAssistant.Instance.Animate(-1);

            SessionAssistant.Instance.EventCount++;
        }
    }
}
