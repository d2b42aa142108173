/*
 * Runs one match-3 level session, from reading the level's limits to handing the result to a
 * finish handler. Initialize reads the level balance, chooses a moves limit or a timer limit, adds
 * a finish handler and one mini-logic component per mechanic in the field data, and starts
 * MainRoutine or TimerRoutine. Those routines wait for the first move, then for the limit to run
 * out, and then start a fail routine unless the level is complete. Destroyed bombs feed an energy
 * bar through CollectEnergy and CollectEnergyFromBombs, and a full bar makes SpentEnergyRoutine
 * fly a rainbow chip onto the board. TryFinishLevel marks the level finished and runs
 * FinishLevelRoutine, which turns leftover moves into coins and tournament points, detonates the
 * remaining powerups, hides the field and passes a LevelFinishData to the finish handler. The
 * coroutines keep in step with board activity through SessionAssistant's CanIWait and CanIFinish
 * checks and its paired Matching(1) and Matching(-1) calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Match3Engine;
using Match3Engine.NewFUE;
using UnityEngine;
using UnityEngine.Events;

namespace Match3Engine
{
    /// <summary>
    /// Base level logic.
    /// </summary>
    public class LevelLogic : MonoBehaviour
    {
        #region Balance variables

        /// <summary>
        /// Backs EndTPointsMultiplier. Initialize resets it to 1 on every level start, and
        /// CollapseAllPowerups raises it to 1.5 before it detonates the leftover powerups.
        /// </summary>
        protected float _tPointsMultiplier = 1;

        /// <summary>
        /// Energy needed to fill the bar. Initialize takes it from the balance capacity and falls
        /// back to 10. A value of zero hides the energy bar in AddBoostersOnField and stops
        /// CollectEnergy from raising OnCollectEnergy or flying energy.
        /// </summary>
        protected int _maxEnergyForRainbow = 10;

        /// <summary>
        /// Coins granted for a win, taken from the balance coins (default 50). FinishLevelRoutine
        /// seeds the coin total with this value and subtracts it again when it builds
        /// LevelFinishData, so the extra-coins figure holds only what was earned on top of it.
        /// </summary>
        protected int _rewardForLevelComplete = 50;

        /// <summary>
        /// Tournament points per move left at the finish. For example, 7 leftover moves give 7 * 10
        /// = 70 points.
        /// </summary>
        protected int _endTPointsCoef = 10;

        #endregion

        public ABLevelData ABLevelData;

        /// <summary>
        /// Raised with the chip's energy for each non-rainbow chip while the level is incomplete,
        /// but only when the bar capacity is above zero.
        /// </summary>
        public event UnityAction<int> OnCollectEnergy;
        /// <summary>
        /// Invoked once from ProcessFirstMove and then cleared. CheckBoosterForAddingToField
        /// attaches handlers here, so pre-level boosters are charged only when the player actually
        /// makes a first move.
        /// </summary>
        public event UnityAction OnFirstMoveMaked;
        public event UnityAction<int> OnMovesAdd;
        public event UnityAction<float> OnTimeAdd;
        /// <summary>
        /// A Func rather than an event because Collect returns its result. If several handlers are
        /// combined, only the last handler's return value reaches Collect.
        /// </summary>
        public Func<CollectItemData, bool> OnCollectItem;
        /// <summary>
        /// When set, a rainbow made from a full energy bar goes only onto a replaceable slot that
        /// has a neighbour matching this predicate. The lock list is not applied in that case.
        /// </summary>
        public Predicate<Slot> SpentEnergyExternalPredicate;

        public int CurrLevelId { get; private set; }

        /// <summary>
        /// Current energy. CollectEnergyFromBombs caps it at _maxEnergyForRainbow and resets it to
        /// zero when the bar fills.
        /// </summary>
        protected int _energy;
        protected int _tournamentPoints;
        /// <summary>
        /// Property setters refresh the HUD. Direct writes to these backing fields, as in
        /// Initialize and the fail paths, skip that refresh.
        /// </summary>
        protected float _timeLeft;
        protected int _movesCount;
        protected int _failsCount;
        protected bool _complete;
        protected bool _finished;
        /// <summary>
        /// True only when the level has time and no positive moves. In this mode MovesCount is
        /// parked at int.MaxValue, so the moves limit never runs out.
        /// </summary>
        protected bool _timerSession;
        /// <summary>
        /// A flag that lets only one SpentEnergyRoutine run at a time. CollectEnergyFromBombs also
        /// waits on it, so new energy is not added while a rainbow is being spent.
        /// </summary>
        protected bool _spendingEnergy;
        /// <summary>
        /// Raised together with _collectedBombsCount, one per coin that lands. FinishLevelRoutine
        /// overwrites it with the completion reward.
        /// </summary>
        protected int _collectedCoinsCount;
        protected int _collectedBombsCount;
        protected Coroutine _mainRoutineRef;
        protected Coroutine _timerRoutineRef;
        /// <summary>
        /// Ids of chips that random bomb and rainbow placement must never replace.
        /// </summary>
        protected List<int> _lockReplaceIds = new List<int>();
        protected List<LevelMiniLogic> _miniLogics;
        protected LevelFinishHandler _finishHandler;
        /// <summary>
        /// Moves at the start of the session. Both routines treat any change away from this value
        /// as the first move.
        /// </summary>
        protected int _startMovesCount;
        /// <summary>
        /// The MovesCount value at which the current explosion chain began. Bombs that go off while
        /// MovesCount still equals it join the same chain.
        /// </summary>
        private int _lastChainMovesCount;
        /// <summary>
        /// Sum of the positions of the bombs in the chain. It is divided by the chain length later
        /// to get the popup position.
        /// </summary>
        private Vector3 _lastExplosionPos;
        private int _chainLength;
        /// <summary>
        /// While true, bomb energy is multiplied by 1.5 in CollectEnergy.
        /// </summary>
        private bool _hasExplosionChain;
        private BoosterSwap _boosterSwap;

        #region Balance properties

        /// <summary>
        /// Public total of tournament points. AddTournamentPoints adds to it and LevelFinishData
        /// reports it. A forced finish sets it to 100.
        /// </summary>
        public int TournamentPoints
        {
            set { _tournamentPoints = value; }
            get { return _tournamentPoints; }
        }

        /// <summary>
        /// Multiplier of tournament points.
        /// </summary>
        public float EndTPointsMultiplier
        {
            set { _tPointsMultiplier = value; }
            get { return _tPointsMultiplier; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting this pushes the value to the HUD. TimerRoutine, ApplyGoods and the
        /// time-to-powerup conversion go through here, while Initialize and the timeout path write
        /// _timeLeft directly.
        /// </summary>
        public virtual float TimeLeft
        {
            set
            {
                _timeLeft = value;
                MonoSingleton<HUDController>.Instance.SetTimeLeft(_timeLeft);
            }
            get { return _timeLeft; }
        }

        /// <summary>
        /// Setting this updates the HUD and tells the analytics collector. The null check is needed
        /// because Initialize sets MovesCount before it creates the collector.
        /// </summary>
        public virtual int MovesCount
        {
            set
            {
                _movesCount = value;
                MonoSingleton<HUDController>.Instance.SetMovesCount(_movesCount);

                if (AnalyticsCollector != null)
                    AnalyticsCollector.OnMoveCountChanged();
            }
            get { return _movesCount; }
        }

        public int FailsCount
        {
            get { return _failsCount; }
        }

        public virtual bool IsComplete
        {
            get { return _complete; }
        }

        public virtual bool IsFinished
        {
            get { return _finished; }
        }

        /// <summary>
        /// Set once by ProcessFirstMove and never cleared, so SoftRestart's new routines go
        /// straight past their first-move loop.
        /// </summary>
        public bool IsFirstMoveMaked { get; private set; }

        public bool IsTimerSession
        {
            get { return _timerSession; }
        }

        public int MaxEnergyForRainbow
        {
            get { return _maxEnergyForRainbow; }
        }

        public Match3LevelAnalyticsCollector AnalyticsCollector { get; private set; }

        #endregion

        #region Init

        /// <summary>
        /// Reads steps, time, capacity and coins from the current balance, falling back to 0, 0, 10
        /// and 50 when no balance is loaded. It then adds the finish handler and the mini-logics,
        /// fixes the limit, starts the matching routine and creates the analytics collector. The
        /// collector comes last, which is why the MovesCount setter checks it for null.
        /// </summary>
        public virtual void Initialize(int levelNum, Match3Level.FieldData fd)
        {
            CurrLevelId = levelNum;
            _movesCount = MonoSingleton<LevelLoadController>.Instance.currLevelBalance == null
                ? 0
                : MonoSingleton<LevelLoadController>.Instance.currLevelBalance.steps;
            _timeLeft = MonoSingleton<LevelLoadController>.Instance.currLevelBalance == null
                ? 0
                : MonoSingleton<LevelLoadController>.Instance.currLevelBalance.time;
            _maxEnergyForRainbow = MonoSingleton<LevelLoadController>.Instance.currLevelBalance == null
                ? 10
                : MonoSingleton<LevelLoadController>.Instance.currLevelBalance.capacity;
            _rewardForLevelComplete = MonoSingleton<LevelLoadController>.Instance.currLevelBalance == null
                ? 50
                : MonoSingleton<LevelLoadController>.Instance.currLevelBalance.coins;
            // A timer session needs positive time and no positive moves. Steps 0 with time 60
            // gives a timer session; steps 20 with time 60 gives a moves session.
            _timerSession = _timeLeft > 0 && !(_movesCount > 0);
            _miniLogics = new List<LevelMiniLogic>();

            // DailyChallangeMode gets a SequenceLevelFinishHandler and every other mode gets the
            // base handler. Either way it sits on this GameObject, so DeInitialize can destroy it.
            switch (MonoSingleton<LevelLoadController>.Instance.SequenceMode)
            {
                case LevelSequenceMod.DailyChallangeMode:
                    _finishHandler = gameObject.AddComponent<SequenceLevelFinishHandler>();
                    break;
                default:
                    _finishHandler = gameObject.AddComponent<LevelFinishHandler>();
                    break;
            }

            // The handler needs a back reference to read this logic's state when the level fails
            // or finishes.
            _finishHandler.Logic = this;

            InitMiniLogics(fd);

            // A timer session requires positive time, so this fallback can only trigger for moves
            // sessions. A level with neither limit therefore plays with 50 moves.
            if (_movesCount <= 0 && _timeLeft <= 0)
            {
                _movesCount = 50;
                Debug.Log("<color=red>Incorrect level limits! set to default moves 50</color>");
            }

            //init session with default (moves) limit event if moves limit level
            if (_timerSession)
            {
                TimeLeft = _timeLeft;
                // int.MaxValue moves keep MainRoutine-style checks from ever seeing the limit run
                // out. The timer routine spots the first move by MovesCount changing away from
                // this value.
                MovesCount = _startMovesCount = int.MaxValue;
                _timerRoutineRef = StartCoroutine(TimerRoutine());
            }
            else
            {
                MovesCount = _startMovesCount = _movesCount;
                _mainRoutineRef = StartCoroutine(MainRoutine());
            }

            // Routes slot taps to ApplyBoost for the Hammer booster. DeInitialize removes this
            // subscription.
            MonoSingleton<ControlAssistant>.Instance.OnSelectSlot += ApplyBoost;
            AnalyticsCollector = new Match3LevelAnalyticsCollector(this);
            MonoSingleton<HUDController>.Instance.SetTimeLimitMode(_timerSession);
            // Resets the multiplier that CollapseAllPowerups raised during the previous level's
            // finish.
            _tPointsMultiplier = 1;
        }

        /// <summary>
        /// Stops every coroutine on this component, including chain, energy and finish routines. It
        /// then unsubscribes from slot taps and destroys the swap booster, the finish handler and
        /// every mini-logic component added during Initialize.
        /// </summary>
        public virtual void DeInitialize()
        {
            StopAllCoroutines();

            MonoSingleton<ControlAssistant>.Instance.OnSelectSlot -= ApplyBoost;

            if (_boosterSwap)
                Destroy(_boosterSwap);

            Destroy(_finishHandler);

            for (var i = 0; i < _miniLogics.Count; i++)
            {
                Destroy(_miniLogics[i]);
            }

            _miniLogics.Clear();
        }

        /// <summary>
        /// Returns the live list itself, so callers see it emptied after DeInitialize.
        /// </summary>
        public IEnumerable<LevelMiniLogic> GetMiniLogics()
        {
            return _miniLogics;
        }

        #endregion

        #region Boosters

        /// <summary>
        /// A slot qualifies for a random bomb when FieldAssistant allows replacing its chip, the
        /// chip id is not in _lockReplaceIds, and no neighbouring slot holds a rainbow.
        /// </summary>
        private bool RandomSlotForBombCondition(Slot s)
        {
            return MonoSingleton<FieldAssistant>.Instance.CanReplaceChip(s, true, false) && !_lockReplaceIds.Contains(s.GetChip().id) &&
                   !MonoSingleton<FieldAssistant>.Instance.IsAnyNearSlot(s,
                       x => x.GetChip() && x.GetChip().powerup == Chip.PowerupType.Rainbow);
        }

        /// <summary>
        /// A slot qualifies for a random rainbow when its chip can be replaced, a rainbow there
        /// could be swapped, and the chip id is not locked.
        /// </summary>
        private bool RandomSlotForRainbowCondition(Slot s)
        {
            return MonoSingleton<FieldAssistant>.Instance.CanReplaceChip(s, true, true) &&
                   MonoSingleton<FieldAssistant>.Instance.IsRainbowCanSwap(s) &&
                   !_lockReplaceIds.Contains(s.GetChip().id);
        }

        /// <summary>
        /// Set in AddBoostersOnField and cleared one by one once AddBoostersOnFieldCoroutine has
        /// placed each booster's powerups.
        /// </summary>
        private bool BombSelected, LightningSelected, DynamiteandLightningSelected, MegaBombSelected, DepthBombSelected;

        /// <summary>
        /// Does nothing without a GameController. The HUD secondary flag is true only when both
        /// Swap and Hammer are unlocked, and the swap booster component is added disabled. Each
        /// selected booster is recorded before the selection is cleared, and the placement
        /// coroutine then waits for the board.
        /// </summary>
        public void AddBoostersOnField()
        {
            if (MonoSingleton<GameController>.HasInstance)
            {
                MonoSingleton<HUDController>.Instance.secondary =
                    !MonoSingleton<GameController>.Instance.IsBoosterLocked(BoosterType.Swap) &&
                    !MonoSingleton<GameController>.Instance.IsBoosterLocked(BoosterType.Hammer);

                if (!MonoSingleton<GameController>.Instance.IsBoosterLocked(BoosterType.Swap))
                {
                    _boosterSwap = gameObject.AddComponent<BoosterSwap>();
                    _boosterSwap.enabled = false;
                }

                // A capacity of zero means the level has no energy mechanic, so the bar is hidden.
                MonoSingleton<HUDController>.Instance.hiddenEnergyBar = _maxEnergyForRainbow == 0;
                if (MonoSingleton<HUDController>.Instance.hiddenEnergyBar)
                    MonoSingleton<HUDController>.Instance.HideEnergyBar();

                if (CheckBoosterForAddingToField(BoosterType.TwoBombs))
                    BombSelected = true;

                if (CheckBoosterForAddingToField(BoosterType.Lightning))
                    LightningSelected = true;

                if (CheckBoosterForAddingToField(BoosterType.DynamiteAndLightning))
                    DynamiteandLightningSelected = true;

                if (CheckBoosterForAddingToField(BoosterType.MegaBomb))
                    MegaBombSelected = true;

                if (CheckBoosterForAddingToField(BoosterType.DepthBomb))
                    DepthBombSelected = true;

                if (MonoSingleton<GameController>.HasInstance)
                    MonoSingleton<GameController>.Instance.ClearSelectedBoosters();
                StartCoroutine(AddBoostersOnFieldCoroutine());
            }
        }

        /// <summary>
        /// A booster counts only if the player owns at least one and has it selected. It is
        /// deselected at once, but the use and the achievement are recorded in an OnFirstMoveMaked
        /// handler, so leaving before a first move charges nothing. Analytics are logged only when
        /// UseBooster reports success.
        /// </summary>
        private bool CheckBoosterForAddingToField(BoosterType boosterType)
        {
            if (MonoSingleton<GameController>.Instance.GetBoosterCount(boosterType) > 0 &&
                MonoSingleton<GameController>.Instance.IsBoosterSelected(boosterType))
            {
                MonoSingleton<GameController>.Instance.DeselectBooster(boosterType);

                OnFirstMoveMaked += () =>
                {
                    MonoSingleton<Achievements>.Instance.TrackUseBooster(boosterType);

                    if (MonoSingleton<GameController>.Instance.UseBooster(boosterType))
                        AnalyticsCollector.OnUseBooster(boosterType);
                };

                return true;
            }

            return false;
        }

        /// <summary>
        /// Waits until the field is shown, no tutorial step is running and the board can finish,
        /// then places each booster's powerups. The placements are wrapped in Matching(1) and
        /// Matching(-1), so the session treats the board as busy meanwhile.
        /// </summary>
        public IEnumerator AddBoostersOnFieldCoroutine()
        {
            while (MonoSingleton<FieldCamera>.Instance.IsFieldHided)
                yield return 0;

            while (FUEController.fueInProgress != null)
                yield return 0;

            while (!MonoSingleton<SessionAssistant>.Instance.CanIFinish())
                yield return 0;

            MonoSingleton<SessionAssistant>.Instance.Matching(1);

            if (BombSelected)
            {
                MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToPowerup(1, RandomSlotForBombCondition);
                BombSelected = false;
            }

            // The Lightning booster places a rainbow and one powerup of kind 1.
            // DynamiteAndLightning places kind 2 plus a rainbow.
            if (LightningSelected)
            {
                MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToRainbow(RandomSlotForRainbowCondition);
                MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToPowerup(1, RandomSlotForBombCondition);
                LightningSelected = false;
            }

            if (DynamiteandLightningSelected)
            {
                MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToPowerup(2, RandomSlotForBombCondition);
                MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToRainbow(RandomSlotForRainbowCondition);
                DynamiteandLightningSelected = false;
            }

            if (MegaBombSelected)
            {
                MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToPowerup(4, RandomSlotForBombCondition);
                MegaBombSelected = false;
            }

            if (DepthBombSelected)
            {
                MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToPowerup(5, RandomSlotForBombCondition);
                DepthBombSelected = false;
            }

            MonoSingleton<SessionAssistant>.Instance.Matching(-1);
        }

        #endregion

        #region MiniLogics

        /// <summary>
        /// Adds a mini-logic component only for each mechanic whose data is present, in a fixed
        /// order. That order is the order IsAllMiniLogicsComplete checks them and
        /// GetMiniLogic&lt;T&gt; searches them.
        /// </summary>
        private void InitMiniLogics(Match3Level.FieldData fd)
        {
            //Color bottles
            if (fd.colorBottles != null)
            {
                var logic = gameObject.AddComponent<ColorBottleMiniLogic>();
                logic.Initialize(fd);
                _miniLogics.Add(logic);
            }

            //Honey
            if (HasHoney(fd))
            {
                var logic = gameObject.AddComponent<HoneyMiniLogic>();
                logic.Initialize(fd);
                _miniLogics.Add(logic);
            }

            //Juice
            if (fd.jam != null)
            {
                var logic = gameObject.AddComponent<JuiceMiniLogic>();
                logic.Initialize(fd);
                _miniLogics.Add(logic);
            }

            //Nuts
            if (fd.nuts != null)
            {
                var logic = gameObject.AddComponent<NutsMiniLogic>();
                logic.Initialize(fd);
                _miniLogics.Add(logic);
            }

            //Star goal
            if (fd.starGoal1 != null)
            {
                var logic = gameObject.AddComponent<BerryWithStarMiniLogic>();
                logic.Initialize(fd);
                _miniLogics.Add(logic);
            }

            //Photo
            if (fd.photoFragment != null && !string.IsNullOrEmpty(fd.photoFragment.photoId))
            {
                var logic = gameObject.AddComponent<PhotoMiniLogic>();
                logic.Initialize(fd);
                _miniLogics.Add(logic);
            }

            //Lizards
            if (fd.lizardSettings != null)
            {
                var logic = gameObject.AddComponent<LizardMiniLogic>();
                logic.Initialize(fd);
                _miniLogics.Add(logic);
            }

            //Bombcorn
            if (fd.cornSettings != null)
            {
                var logic = gameObject.AddComponent<BombcornMiniLogic>();
                logic.Initialize(fd);
                _miniLogics.Add(logic);
            }

            //Rollers
            if (fd.rollerSettings != null)
            {
                var logic = gameObject.AddComponent<RollersMiniLogic>();
                logic.Initialize(fd);
                _miniLogics.Add(logic);
            }
        }

        /// <summary>
        /// Scans every cell row by row and returns true at the first cell whose yogurt value is
        /// positive. It returns false when no cell has yogurt.
        /// </summary>
        private bool HasHoney(Match3Level.FieldData fd)
        {
            foreach (Match3Level.LineData line in fd.lines)
            foreach (Match3Level.CellData cell in line.cells)
                if (cell.yogurt > 0)
                    return true;

            return false;
        }

        /// <summary>
        /// Returns true when the list is empty, so a level without mechanics counts as complete
        /// here.
        /// </summary>
        protected virtual bool IsAllMiniLogicsComplete()
        {
            foreach (var miniLogic in _miniLogics)
            {
                if (!miniLogic.IsComplete)
                    return false;
            }

            return true;
        }

        #endregion

        #region Restart

        /// <summary>
        /// Stops whichever limit routine is running and starts a new one of the same kind. Because
        /// IsFirstMoveMaked stays set, the new routine goes straight to counting down. Exceptions
        /// are sent to the server log rather than thrown.
        /// </summary>
        public virtual void SoftRestart()
        {
            try
            {
                if (_mainRoutineRef != null)
                    StopCoroutine(_mainRoutineRef);

                if (_timerRoutineRef != null)
                    StopCoroutine(_timerRoutineRef);

                if (_timerSession)
                    _timerRoutineRef = StartCoroutine(TimerRoutine());
                else
                    _mainRoutineRef = StartCoroutine(MainRoutine());
            }
            catch (Exception e)
            {
                AppUtils.LogToUnityServerWithLevel("[LevelLogic.SoftRestart] Error!");
                if (ResourceManager.GetGeneralSettings().DebugMode) Debug.Log(e);
            }
        }

        #endregion

        /// <summary>
        /// Runs its body once per level. The flag is set before any callback fires, so calls made
        /// from inside those callbacks return early.
        /// </summary>
        public void ProcessFirstMove()
        {
            try
            {
                if (IsFirstMoveMaked)
                    return;

                IsFirstMoveMaked = true;

                AnalyticsCollector.OnLevelStart();

                // Level-start reporting and the save happen only when the finish handler asks for
                // them.
                if (_finishHandler.CheckLevelWasStarted)
                {
                    MonoSingleton<GameController>.Instance.Match3LevelStarted();
                    MonoSingleton<StorageController>.Instance.SaveAll(true);
                }

                if (OnFirstMoveMaked != null)
                    OnFirstMoveMaked();
                // Clearing the event makes sure the deferred booster charges run exactly once.
                OnFirstMoveMaked = null;
            }
            catch (Exception e)
            {
                // The log records which singletons were null, to help trace where the call failed.
                AppUtils.LogToUnityServerWithLevel(
                    $"[LevelLogic.ProcessFirstMove] Error!  Nulls: _finishHandler:{_finishHandler == null} Achievements:{MonoSingleton<Achievements>.Instance == null} AnalyticsController:{MonoSingleton<AnalyticsController>.Instance == null} DailyChallenges:{MonoSingleton<GameController>.Instance.DailyChallenges == null}");
                if (ResourceManager.GetGeneralSettings().DebugMode) Debug.Log(e);
            }
        }


        #region Collect / Energy

        /// <summary>
        /// Collect specific item(like blocker)
        /// </summary>
        /// <returns>Returns "true" if item was collected, "false" if nothing was collected.</returns>
        public virtual bool Collect(CollectItemData data)
        {
            // Returns false when no handler is attached.
            return OnCollectItem != null && OnCollectItem(data);
        }

        /// <summary>
        /// Works in two modes. After completion, each exploding powerup pays coins: the
        /// CoinsForBomb table entry for its chip id, else 4 for a rainbow, else bomb radius + 1
        /// (radius 2 gives 3 coins). Before completion, rainbows give nothing, other chips raise
        /// OnCollectEnergy, and bombs also update the explosion chain and fly energy to the bar.
        /// </summary>
        public virtual void CollectEnergy(int energy, ChipBehaviour chipBeh = null)
        {
            if (IsComplete)
            {
                var coinsPerBomb = 1;

                if (!Constants.CoinsForBomb.TryGetValue(chipBeh.GetChip().id, out coinsPerBomb))
                {
                    if (chipBeh is Rainbow)
                        coinsPerBomb = 4;
                    else
                        coinsPerBomb = (chipBeh as Bomb).Radius + 1;
                }

                CollectCoinsFromBombs(chipBeh.transform, coinsPerBomb);
            }
            else
            {
                if (chipBeh is Rainbow) return;

                if (OnCollectEnergy != null)
                {
                    if (_maxEnergyForRainbow > 0)
                        OnCollectEnergy(energy);
                }

                if (chipBeh is Bomb)
                {
                    CheckForExplosionChain(chipBeh as Bomb);

                    // Spawns radius + 1 energy particles. During a chain the energy is multiplied
                    // by 1.5 and rounded, so 2 becomes 3 and 4 becomes 6.
                    if (_maxEnergyForRainbow > 0)
                        StartCoroutine(CollectEnergyFromBombs(chipBeh.transform, (chipBeh as Bomb).Radius + 1,
                            _hasExplosionChain ? Mathf.RoundToInt(energy * 1.5f) : energy));
                }
            }
        }

        /// <summary>
        /// Groups bombs by MovesCount. The first bomb under a new value starts a chain of length 1
        /// and clears the boost. Later bombs under the same value add their position and lengthen
        /// the chain. The second bomb starts ExplosionChainRoutine once, and further bombs only
        /// extend the chain it is watching.
        /// </summary>
        private void CheckForExplosionChain(Bomb bomb)
        {
            if (MovesCount != _lastChainMovesCount)
            {
                _lastChainMovesCount = MovesCount;
                _chainLength = 1;
                _lastExplosionPos = bomb.transform.position;
                _hasExplosionChain = false;
            }
            else
            {
                _lastExplosionPos += bomb.transform.position;
                _chainLength++;

                if (_chainLength == 2)
                {
                    _hasExplosionChain = true;
                    StartCoroutine(ExplosionChainRoutine(MovesCount));
                }
            }
        }

        /// <summary>
        /// Polls every 0.055 s. Each poll that sees the chain grow within the same move resets the
        /// idle counter. Four idle polls in a row (about 0.22 s) end the chain, and the popup then
        /// uses the last length and summed position it saw.
        /// </summary>
        private IEnumerator ExplosionChainRoutine(int movesCount)
        {
            var chainPrevLength = _chainLength;
            var explosionPos = _lastExplosionPos;
            int checks = 0;

            while (true)
            {
                yield return new WaitForSeconds(0.055f);
                if (chainPrevLength < _chainLength && MovesCount == movesCount)
                {
                    explosionPos = _lastExplosionPos;
                    chainPrevLength = _chainLength;
                    checks = 0;
                }
                else if (++checks > 3)
                    break;
            }

            // Clears the boost only if no new move has started; otherwise the new move's first
            // bomb has already reset the chain state.
            if (MovesCount == movesCount)
            {
                _hasExplosionChain = false;
            }

            // The popup sits at the average bomb position (sum divided by count), and its length
            // is capped at 5, so a chain of 7 shows as 5.
            OnExplosionChainEnd(explosionPos / chainPrevLength, Mathf.Clamp(chainPrevLength, 0, 5));
        }

        public void OnExplosionChainEnd(Vector3 pos, int length)
        {
            MonoSingleton<HUDController>.Instance.ShowExplosionChainPopup(pos, length);
        }

        /// <summary>
        /// Waits for any earlier run to release the flag, then takes it. It gives up if the level
        /// is finished and the handler forbids spending. While the moves or time limit is exhausted
        /// it holds off, so the rainbow arrives only after more moves or time are added. Every exit
        /// releases the flag.
        /// </summary>
        protected virtual IEnumerator SpentEnergyRoutine()
        {
            while (_spendingEnergy)
                yield return 0;

            _spendingEnergy = true;

            if (IsFinished && _finishHandler.NonSpentEnergyOnFinish)
            {
                _spendingEnergy = false;
                yield break;
            }

            if (_timerSession)
                yield return new WaitWhile(() => _timeLeft <= 0);
            else
                yield return new WaitWhile(() => _movesCount <= 0);

            MonoSingleton<HUDController>.Instance.GetEnergyBar().PlayFilledAnim();
            MonoSingleton<AudioAssistant>.Instance.Shot("CreateRainbow", 0.0f);

            // The fill animation plays for at least 0.2 s. If the board becomes ready after 0.05
            // s, it waits another 0.15 s.
            var startWaitTime = Time.time;

            yield return new WaitUntil(() => MonoSingleton<SessionAssistant>.Instance.CanIWait() || IsFinished);
            var diff = Time.time - startWaitTime;
            if (diff < 0.2f)
                yield return new WaitForSeconds(0.2f - diff);

            MonoSingleton<HUDController>.Instance.GetEnergyBar().StopFilledAnim();

            // After a finish the limits no longer matter, so the second limit wait is skipped.
            if (!IsFinished)
            {
                if (_timerSession)
                    yield return new WaitWhile(() => _timeLeft <= 0);
                else
                    yield return new WaitWhile(() => _movesCount <= 0);
            }

            MonoSingleton<HUDController>.Instance.GetEnergyBar().HideRainbow();
            var startPos = MonoSingleton<HUDController>.Instance.GetEnergyBar().GetChipBornPos();
            startPos.z = 0;
            Slot rainbowSlot = null;

            // During a tutorial step that uses energy, the rainbow goes above or below a chip of
            // the first collect goal, onto a neighbour that holds a different chip. If no such
            // slot exists, a random slot is used.
            if (FUEController.fueInProgress != null && FUEController.fueInProgress.action is FUEUseEnergyAction)
            {
                for (int i = 0; i < MonoSingleton<FieldAssistant>.Instance.allChips.Count; i++)
                {
                    var chip = MonoSingleton<FieldAssistant>.Instance.allChips[i];
                    var level = this as CollectLevelLogic;
                    var neededChipId = level.Collecting[0].id;
                    if (level != null && chip.id == neededChipId)
                    {
                        var chipSlot = chip.parentSlot.slot;
                        if (chipSlot[Side.Top] != null && !chipSlot[Side.Top].locked && chipSlot[Side.Top].GetChip() &&
                            chipSlot[Side.Top].GetChip().id != neededChipId)
                        {
                            rainbowSlot = chipSlot[Side.Top];
                            break;
                        }

                        if (chipSlot[Side.Bottom] != null && !chipSlot[Side.Bottom].locked &&
                            chipSlot[Side.Bottom].GetChip() && chipSlot[Side.Bottom].GetChip().id != neededChipId)
                        {
                            rainbowSlot = chipSlot[Side.Bottom];
                            break;
                        }
                    }
                }

                if (rainbowSlot == null)
                    GenerateRainbowSlot(out rainbowSlot);
            }
            else
                GenerateRainbowSlot(out rainbowSlot);

            // With no slot or a hidden field, the bar refreshes and the flag is released. The
            // energy was already reset to zero, so this charge produces no rainbow.
            if (rainbowSlot == null || !MonoSingleton<FieldCamera>.Instance.IsFieldShown)
            {
                MonoSingleton<HUDController>.Instance.GetEnergyBar().PlayRefreshAnim();
                _spendingEnergy = false;
                yield break;
            }

            // Marks the board busy for the whole flight. The matching Matching(-1) at the end of
            // the routine releases it.
            MonoSingleton<SessionAssistant>.Instance.Matching(1);
            var rainbow = MonoSingleton<FieldAssistant>.Instance.GetNewRainbow(rainbowSlot.x, rainbowSlot.y, startPos, 0);

            if (rainbowSlot == null || !MonoSingleton<FieldCamera>.Instance.IsFieldShown)
                rainbow.HideChip();
            else
            {
                if (rainbowSlot.GetChip())
                    rainbowSlot.GetChip().HideChip();
                rainbowSlot.SetChip(rainbow);
            }

            // Flies the rainbow from the energy bar to the slot, launched along a direction
            // rotated up to 30 degrees either side of left. The returned duration times the
            // landing sound and the later waits.
            var duration = MonoSingleton<AnimationAssistant>.Instance.NewRainbowFlyTo(rainbow.transform,
                rainbowSlot.transform.position,
                Vector3.left.Rotate2DVec(UnityEngine.Random.Range(-30, 30)) * 2f,
                0.9f, 0.9f, 1.5f, 0.8f, 12);
            MonoSingleton<AudioAssistant>.Instance.Shot("CreateRainbow", duration - 0.2f);

            // Raises every sprite by 100 sorting orders so the rainbow draws above the board in
            // flight. The same amount is removed after 0.3 s plus duration minus 0.25 s, which is
            // just past the end of the flight.
            var spriteRenderers = rainbow.GetComponentsInChildren<SpriteRenderer>();
            foreach (var sr in spriteRenderers)
                sr.sortingOrder += 100;

            yield return new WaitForSeconds(0.3f);
            MonoSingleton<HUDController>.Instance.GetEnergyBar().PlayRefreshAnim();

            if (MonoSingleton<GameController>.Instance.IsUserReadyForTournaments())
                MonoSingleton<HUDController>.Instance.GetEnergyBar().SetX3Score(true);

            // Redraws the bar from the energy value, which is still zero because top-ups wait on
            // _spendingEnergy.
            MonoSingleton<HUDController>.Instance.SetScore(_energy, (float) _energy / _maxEnergyForRainbow);

            yield return new WaitForSeconds(duration - 0.25f);
            foreach (var sr in rainbow.GetComponentsInChildren<SpriteRenderer>())
                sr.sortingOrder -= 100;

            _spendingEnergy = false;
            MonoSingleton<SessionAssistant>.Instance.Matching(-1);
        }

        /// <summary>
        /// With an external predicate, picks a replaceable slot next to a slot the predicate
        /// accepts, ignoring the lock list. Otherwise it picks a replaceable, unlocked slot where a
        /// rainbow can swap. The result may be null, which SpentEnergyRoutine handles.
        /// </summary>
        private void GenerateRainbowSlot(out Slot slot)
        {
            if (SpentEnergyExternalPredicate != null)
                slot = MonoSingleton<FieldAssistant>.Instance.GetRandomSlot(null,
                    x => MonoSingleton<FieldAssistant>.Instance.CanReplaceChip(x, true, true) &&
                         MonoSingleton<FieldAssistant>.Instance.IsAnyNearSlot(x, SpentEnergyExternalPredicate));
            else
                slot = MonoSingleton<FieldAssistant>.Instance.GetRandomSlot(null,
                    x => MonoSingleton<FieldAssistant>.Instance.CanReplaceChip(x, true, true) &&
                         !_lockReplaceIds.Contains(x.GetChip().id) &&
                         MonoSingleton<FieldAssistant>.Instance.IsRainbowCanSwap(x));
        }

        #endregion

        #region Apply booster

        /// <summary>
        /// Only the Hammer booster acts on a tapped slot here. A null slot is ignored.
        /// </summary>
        public virtual void ApplyBoost(Slot slot)
        {
            if (slot == null)
                return;

            if (MonoSingleton<GameController>.Instance.IsBoosterSelected(BoosterType.Hammer))
            {
                BoostManager.ApplyHammerBoost(slot);
            }
        }

        /// <summary>
        /// Used for level events for getting Extra boosters, time & moves.
        /// </summary>
        /// <param name="goods">Returns <c>true</c>, if goods available and was applied</param>
        public virtual bool ApplyGoods(Goods goods)
        {
            if (goods is ExtraBundle)
            {
                var extraBundle = goods as ExtraBundle;

                //achievements
                if (extraBundle.BombsCount > 0)
                    MonoSingleton<Achievements>.Instance.TrackUseBooster(BoosterType.Bomb);

                if (extraBundle.DynamiteCount > 0)
                    MonoSingleton<Achievements>.Instance.TrackUseBooster(BoosterType.Dynamite);

                if (extraBundle.WarheadsCount > 0)
                    MonoSingleton<Achievements>.Instance.TrackUseBooster(BoosterType.Warhead);

                if (extraBundle.LightningCount > 0)
                    MonoSingleton<Achievements>.Instance.TrackUseBooster(BoosterType.Lightning);

                if (extraBundle.HammerCount > 0)
                    MonoSingleton<Achievements>.Instance.TrackUseBooster(BoosterType.Hammer);

                if (extraBundle.SwapCount > 0)
                    MonoSingleton<Achievements>.Instance.TrackUseBooster(BoosterType.Swap);

                //bombs & rainbow
                for (var i = 0; i < extraBundle.BombsCount; i++)
                    MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToPowerup(1, RandomSlotForBombCondition);
                for (var i = 0; i < extraBundle.DynamiteCount; i++)
                    MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToPowerup(2, RandomSlotForBombCondition);
                for (var i = 0; i < extraBundle.WarheadsCount; i++)
                    MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToPowerup(3, RandomSlotForBombCondition);
                for (var i = 0; i < extraBundle.MegaBombCount; i++)
                    MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToPowerup(4, RandomSlotForBombCondition);
                for (var i = 0; i < extraBundle.DepthBombCount; i++)
                    MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToPowerup(5, RandomSlotForBombCondition);
                for (var i = 0; i < extraBundle.LightningCount; i++)
                    MonoSingleton<FieldAssistant>.Instance.ReplaceRandomChipToRainbow(RandomSlotForRainbowCondition);

                //boosters
                if (extraBundle.HammerCount > 0)
                    MonoSingleton<GameController>.Instance.AddBooster(BoosterType.Hammer, extraBundle.HammerCount);
                if (extraBundle.SwapCount > 0)
                    MonoSingleton<GameController>.Instance.AddBooster(BoosterType.Swap, extraBundle.SwapCount);
                MonoSingleton<HUDController>.Instance.RefreshBoosterButtons();

                //time-moves
                if (_timerSession)
                {
                    // In a timer session only TimeAdd applies and the bundle's MovesCount is not
                    // used; in a moves session the reverse holds.
                    TimeLeft += extraBundle.TimeAdd;
                    if (OnTimeAdd != null)
                        OnTimeAdd(extraBundle.TimeAdd);

                    if (TimeLeft > 0)
                        MonoSingleton<SessionAssistant>.Instance.ContinueSession();
                }
                else
                {
                    MovesCount += extraBundle.MovesCount;
                    if (OnMovesAdd != null)
                        OnMovesAdd(extraBundle.MovesCount);

                    if (MovesCount > 0)
                        MonoSingleton<SessionAssistant>.Instance.ContinueSession();
                }

                return true;
            }
            else if (goods is ExtraTime)
            {
                TimeLeft += (goods as ExtraTime).Count;
                if (OnTimeAdd != null)
                    OnTimeAdd((goods as ExtraTime).Count);

                if (TimeLeft > 0)
                    MonoSingleton<SessionAssistant>.Instance.ContinueSession();

                return true;
            }
            else if (goods is ExtraMoves)
            {
                MovesCount += (goods as ExtraMoves).Count;
                if (OnMovesAdd != null)
                    OnMovesAdd((goods as ExtraMoves).Count);

                if (MovesCount > 0)
                    MonoSingleton<SessionAssistant>.Instance.ContinueSession();

                return true;
            }
            else if (goods is ReturnLizards)
            {
                // Uses Unity's object-to-bool conversion, so the branch runs only when a lizard
                // mini-logic exists.
                if (_miniLogics.Find(x => x is LizardMiniLogic))
                {
                    var lizardMini = _miniLogics.Find(x => x is LizardMiniLogic) as LizardMiniLogic;
                    lizardMini.MoveLizardsDown((goods as ReturnLizards).Count);
                    // The session resumes only if moving the lizards down leaves that mechanic not
                    // failed.
                    if (!lizardMini.IsFailed)
                        MonoSingleton<SessionAssistant>.Instance.ContinueSession();
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// First polls every frame until MovesCount differs from its start value and then calls
        /// ProcessFirstMove. It then waits for moves to reach zero, locks input and waits for a
        /// settled board. If the level is still incomplete, it sets the moves to zero, counts a
        /// fail and starts the no-moves flow. A win stops this routine from FinishLevelRoutine.
        /// </summary>
        protected virtual IEnumerator MainRoutine()
        {
            while (!IsFirstMoveMaked)
            {
                if (_movesCount == _startMovesCount)
                    yield return 0;
                else
                    ProcessFirstMove();
            }

            while (MovesCount > 0)
                yield return 0;

            MonoSingleton<ControlAssistant>.Instance.LockInput();

            if (MonoSingleton<SessionAssistant>.Instance == null)
            {
                AppUtils.LogToUnityServerWithLevel("[LevelLogic.MainRoutine] SessionAssistant.main == null");
                yield break;
            }

            // The level result is only checked once the board has stayed settled (CanIFinish) for
            // 0.5 seconds.
            yield return StartCoroutine(Utils.WaitFor(MonoSingleton<SessionAssistant>.Instance.CanIFinish, 0.5f));

            if (((CollectLevelLogic) this).Collecting == null)
                AppUtils.LogToUnityServerWithLevel("[LevelLogic.MainRoutine] IsComplete Error! collecting == null");
            else if (!IsComplete)
            {
                // Clearing the reference means FinishLevelRoutine has no routine to stop if it
                // runs later.
                MovesCount = 0;
                _failsCount++;
                _mainRoutineRef = null;
                StartCoroutine(NoMovesRoutine());
            }
        }

        /// <summary>
        /// Detects the first move the same way as MainRoutine. It then removes 0.1 s per tick, but
        /// only while the session is playing, so pauses freeze the clock; 30 s of time lasts 300
        /// playing ticks. When time runs out it locks input, waits for the board to settle and
        /// fails the level unless it is complete.
        /// </summary>
        protected virtual IEnumerator TimerRoutine()
        {
            const float tickPeriod = 0.1f;
            while (!IsFirstMoveMaked)
            {
                if (_movesCount == _startMovesCount)
                    yield return 0;
                else
                    ProcessFirstMove();
            }

            if (MonoSingleton<SessionAssistant>.Instance == null)
            {
                AppUtils.LogToUnityServerWithLevel("[LevelLogic.TimerRoutine] SessionAssistant.main == null");
                yield break;
            }

            var wait = new WaitForSeconds(tickPeriod);

            while (TimeLeft > 0)
            {
                yield return wait;
                if (MonoSingleton<SessionAssistant>.Instance.IsPlaying)
                    TimeLeft -= tickPeriod;
            }

            MonoSingleton<ControlAssistant>.Instance.LockInput();
            yield return StartCoroutine(Utils.WaitFor(MonoSingleton<SessionAssistant>.Instance.CanIFinish, 0.5f));

            if (((CollectLevelLogic) this).Collecting == null)
                AppUtils.LogToUnityServerWithLevel("[LevelLogic.TimerRoutine] IsComplete Error! collecting == null");
            else if (!IsComplete)
            {
                // Writes the field directly, so the HUD keeps whatever the last TimeLeft set
                // showed.
                _timeLeft = 0;
                _failsCount++;
                _timerRoutineRef = null;
                StartCoroutine(NoTimeRoutine());
            }
        }

        #region Level complete

        /// <summary>
        /// Spawns one pooled coin per count at the bomb and flies each to the Stars slot. Each coin
        /// is counted only when it lands, through AddCollectSlotValue. Nothing happens if the
        /// transform is gone or the HUD has no Stars slot.
        /// </summary>
        private void CollectCoinsFromBombs(Transform trans, int coinsCount)
        {
            if (trans == null)
                return;

            var flyPos = MonoSingleton<HUDController>.Instance.GetCollectPanelSlotPos(UIMainScreen.SlotType.Stars);
            if (flyPos == null)
                return;

            for (var i = 0; i < coinsCount; i++)
            {
                var adCoin = MonoSingleton<PoolManager>.Instance.FlyCoin_Pool.GetObject()
                    .Spawn(null, trans.position).gameObject;
                var flyAnim = adCoin.GetComponent<FlyAnimation>();

                var del = flyAnim.FlyTo(flyPos.Value, 1, 1);
                StartCoroutine(AddCollectSlotValue(adCoin, (int) UIMainScreen.SlotType.Stars, 1, del));
            }
        }

        /// <summary>
        /// Spawns count particles that fly to the bar's bubbles, then waits for the longest flight,
        /// at least 0.5 s. It also waits out any rainbow spending before adding the energy, capped
        /// at capacity. With capacity 10, energy 8 and a gain of 3, min(10, 11) = 10 fills the bar,
        /// so energy resets to 0 and a rainbow is spent; the surplus 1 is dropped.
        /// </summary>
        private IEnumerator CollectEnergyFromBombs(Transform trans, int count, int energy)
        {
            if (trans == null)
                yield break;

            var rainbow = MonoSingleton<HUDController>.Instance.GetEnergyBar().bubblesPS;
            var slotPos = rainbow.transform.position;

            var maxDuration = 0.5f;
            for (var i = 0; i < count; i++)
            {
                var effect = MonoSingleton<PoolManager>.Instance.FlyEnergy_Pool.GetObject().Spawn(null, trans.position);
                var flyAnim = effect.GetComponent<FlyAnimation>();
                var duration = flyAnim.FlyTo(slotPos, 1, 1);
                if (duration > maxDuration)
                    maxDuration = duration;
                // Each particle despawns half a second after its own flight ends.
                effect.Invoke("Despawn", duration + 0.5f);
            }

            yield return new WaitForSeconds(maxDuration);

            while (_spendingEnergy)
                yield return 0;

            MonoSingleton<AudioAssistant>.Instance.Shot("FlaskFill");

            _energy = Mathf.Min(_maxEnergyForRainbow, _energy + energy);

            MonoSingleton<HUDController>.Instance.SetScore(_energy, (float) _energy / _maxEnergyForRainbow);

            if (_energy == _maxEnergyForRainbow)
            {
                _energy = 0;
                StartCoroutine(SpentEnergyRoutine());
                AnalyticsCollector.OnEnergyCollected();
            }
        }

        /// <summary>
        /// Waits for the coin to land before counting it, so the HUD number rises as coins arrive.
        /// The coin object is then returned to its pool, or destroyed if it is not pooled.
        /// </summary>
        private IEnumerator AddCollectSlotValue(GameObject go, int slotId, int count, float delay)
        {
            yield return new WaitForSeconds(delay);
            //bombs count = collected stars count
            _collectedCoinsCount += count;
            _collectedBombsCount += count;

            MonoSingleton<AudioAssistant>.Instance.Shot("CoinsAdd");

            MonoSingleton<HUDController>.Instance.SetCollectPanelSlotData(slotId, _collectedCoinsCount);
            var poolable = go.GetComponent<IUnityPoolable>();
            if (poolable != null)
                poolable.Despawn();
            else
                Destroy(go);
        }

        public void CheckComplete()
        {
            TryFinishLevel();
        }

        /// <summary>
        /// Waits for the board to become idle, pauses the session and lets the finish handler
        /// handle the failure. NoTimeRoutine follows the same sequence for timer sessions.
        /// </summary>
        protected virtual IEnumerator NoMovesRoutine()
        {
            while (!MonoSingleton<SessionAssistant>.Instance.CanIWait())
                yield return 0;

            MonoSingleton<SessionAssistant>.Instance.PauseSession();
            _finishHandler.OnLevelWasFailed();
        }

        protected virtual IEnumerator NoTimeRoutine()
        {
            while (!MonoSingleton<SessionAssistant>.Instance.CanIWait())
                yield return 0;

            MonoSingleton<SessionAssistant>.Instance.PauseSession();
            _finishHandler.OnLevelWasFailed();
        }

        /// <summary>
        /// Runs at most once, because it requires the level to be complete and not yet finished. It
        /// closes an open tutorial animation popup, locks input, sets _finished, stops hint
        /// matching and the tutorial, saves if the handler asks, and starts FinishLevelRoutine. The
        /// screen-sleep call here is reversed at the end of that routine.
        /// </summary>
        protected void TryFinishLevel()
        {
            if (IsComplete && !IsFinished)
            {
                var m3UIWindow =
                    UIMainController.Instance.GetWindow<UIMatch3FUEAnimationWindow>("Match3FUEAnimationPopUp");
                if (m3UIWindow != null && m3UIWindow.CurrentState == WindowState.Opened)
                {
                    m3UIWindow.CloseWindow();
                }

                MonoSingleton<ControlAssistant>.Instance.LockInput();
                _finished = true;
                MonoSingleton<SessionAssistant>.Instance.canMatchSolution = false;
                AppUtils.EnableScreenSleep(false);
                AnalyticsCollector.CacheMovesCount();
                FUEController.StopTutor();
                if (_finishHandler.CheckLevelWasStarted)
                {
                    MonoSingleton<StorageController>.Instance.SaveAll(true);
                }

                StartCoroutine(FinishLevelRoutine());
            }
        }

        /// <summary>
        /// Finish the level.
        /// </summary>
        /// <param name="forceFinish">only for TTutorial for finishing levels</param>
        /// <returns>The level level routine.</returns>
        public IEnumerator FinishLevelRoutine(bool forceFinish = false)
        {
            if (_finishHandler.RewardForLevelComplete)
            {
                _collectedCoinsCount = _rewardForLevelComplete;
                // Resets the bomb-coin counter so it counts only coins from powerups that explode
                // after the win.
                _collectedBombsCount = 0;
                MonoSingleton<HUDController>.Instance.ResetProgress();
                yield return new WaitForSeconds(0.2f);
                MonoSingleton<HUDController>.Instance.ProgressPanel.particle.Play();
                yield return new WaitForSeconds(0.3f);
                MonoSingleton<HUDController>.Instance.AddSlotToCollectPanel((int) UIMainScreen.SlotType.Stars);
                MonoSingleton<HUDController>.Instance.SetCollectPanelSlotData(((int) UIMainScreen.SlotType.Stars),
                    _collectedCoinsCount);
                yield return new WaitForEndOfFrame();
            }

            if (_timerSession)
            {
                StopCoroutine(_timerRoutineRef);
                _timerRoutineRef = null;
            }
            else
            {
                if (_mainRoutineRef != null)
                    StopCoroutine(_mainRoutineRef);
                _mainRoutineRef = null;

                var uiWindow = UIMainController.Instance.GetWindow<UIMatch3Window>("Match3Window");

                // ShowWinText's callback sets this flag to false, which ends the wait loop.
                var isTextShowing = true;
                uiWindow.ShowWinText(2f, (x) => { isTextShowing = x; });
                while (isTextShowing)
                    yield return 0;

                if (_finishHandler.RewardForLevelComplete)
                {
                    bool animPlay = false;
                    // Each landing coin reports the running count x. The coin total grows by x
                    // minus the previous count, and the HUD shows the moves still left. With 5
                    // moves left, coins land at x = 1 to 5, adding 1 each while the moves display
                    // counts 4, 3, 2, 1, 0.
                    if (_movesCount > 0)
                    {
                        animPlay = true;
                        int prevCoinsValue = 0;
                        var uiCanvasScale = UIMainController.Instance.GetUICanvas().GetComponent<RectTransform>().localScale;
                        var animParams = new UIFlyingAnimParams
                        {
                            startPoint = MonoSingleton<HUDController>.Instance.ProgressPanel.movesCountRoot.position,
                            startWorldRect = MonoSingleton<HUDController>.Instance.ProgressPanel.movesCountRoot
                                .GetWorldRect(uiCanvasScale),
                            endPoint = MonoSingleton<HUDController>.Instance.ProgressPanel
                                .GetSlot((int)UIMainScreen.SlotType.Stars)
                                .endPointForAnim.position,
                            endWorldRect = MonoSingleton<HUDController>.Instance.ProgressPanel
                                .GetSlot((int)UIMainScreen.SlotType.Stars)
                                .endPointForAnim.GetWorldRect(uiCanvasScale),
                            callback = () => animPlay = false,
                            endFlyingItem = (x) =>
                            {
                                MonoSingleton<HUDController>.Instance.ProgressPanel.SetMovesCount(_movesCount - x);
                                _collectedCoinsCount += x - prevCoinsValue;
                                prevCoinsValue = x;
                                MonoSingleton<AudioAssistant>.Instance.Shot("CoinsAdd");
                                MonoSingleton<HUDController>.Instance.SetCollectPanelSlotData(
                                    (int) UIMainScreen.SlotType.Stars, _collectedCoinsCount);
                            },
                            flyingAnimType = FlyingElementAnimType.M3Arc,
                            totalRewardCount = _movesCount,
                            delayStep = 0.15f
                        };

                        uiWindow.AnimController.PlayCoinsAnimation(animParams);

                        // Leftover moves also become tournament points, but only for players ready
                        // for tournaments.
                        if (MonoSingleton<GameController>.Instance.IsUserReadyForTournaments())
                            AddTournamentPoints(_movesCount * _endTPointsCoef,
                                MonoSingleton<HUDController>.Instance.ProgressPanel.movesCountRoot.position,
                                FlyingElementAnimType.M3ArcWithScale);
                    }

                    //powerup explosion
                    MonoSingleton<SessionAssistant>.Instance.CanMatchingBombs(false);

                    yield return 0;
                    yield return StartCoroutine(CollapseAllPowerups());

                    // The final totals depend on the coin animation, so the routine waits until
                    // its completion callback clears animPlay.
                    while (animPlay)
                    {
                        yield return 0;
                    }
                }
                else
                {
                    if (_movesCount > 0 && MonoSingleton<GameController>.Instance.IsUserReadyForTournaments())
                        AddTournamentPoints(_movesCount * _endTPointsCoef,
                            MonoSingleton<HUDController>.Instance.ProgressPanel.movesCountRoot.position,
                            FlyingElementAnimType.M3ArcWithScale);

                    //powerup explosion
                    MonoSingleton<SessionAssistant>.Instance.CanMatchingBombs(false);

                    yield return 0;
                    yield return StartCoroutine(CollapseAllPowerups());
                }

                while (!MonoSingleton<SessionAssistant>.Instance.CanIWait())
                    yield return 0;
            }

            // Waits until the session reports no processing left, so the field is hidden only
            // after all board work is done.
            while (MonoSingleton<SessionAssistant>.Instance.processing > 0)
                yield return 0;

            MonoSingleton<SessionAssistant>.Instance.isPlaying = false;

            yield return StartCoroutine(MonoSingleton<FieldCamera>.Instance.HideFieldRoutine());
            MonoSingleton<SessionAssistant>.Instance.EndSession();

            if (forceFinish)
            {
                // A forced finish clamps the reward and the coin total into 0 to 100 and fixes
                // tournament points at 100.
                _rewardForLevelComplete = Mathf.Clamp(_rewardForLevelComplete, 0, 100);
                _collectedCoinsCount = Mathf.Clamp(_collectedCoinsCount, 0, 100);
                _tournamentPoints = 100;
            }

            // Extra coins are the total minus the reward. For example, a reward of 50, 5 leftover
            // moves and 3 bomb coins give a total of 58, extra 8 and a bomb count of 3.
            var levelFinishData = new LevelFinishData(CurrLevelId, _rewardForLevelComplete,
                _collectedCoinsCount - _rewardForLevelComplete, _collectedBombsCount, _collectedCoinsCount, IsTimerSession,
                TournamentPoints);

            _finishHandler.OnLevelWasFinished(levelFinishData);
            AppUtils.EnableScreenSleep(true);
        }

        /// <summary>
        /// Detonates any existing powerups first, then spends moves in batches of up to 6. Each
        /// move spent places a random kind 0 or 1 powerup on a random replaceable slot, 0.1 s
        /// apart. After each batch it waits 1.1 s and detonates again, so 14 moves become batches
        /// of 6, 6 and 2.
        /// </summary>
        protected virtual IEnumerator ConvertLastMovesToPowerups()
        {
            yield return StartCoroutine(CollapseAllPowerups());

            var count = 0;
            var wait_100 = new WaitForSeconds(0.1f);

            while (MovesCount > 0)
            {
                count = Mathf.Min(MovesCount, 6);
                while (count > 0)
                {
                    count--;
                    MovesCount -= 1;
                    var slot = MonoSingleton<FieldAssistant>.Instance.GetRandomSlotToReplaceChip();
                    if (slot)
                    {
                        MonoSingleton<AudioAssistant>.Instance.Shot("CreateBomb");
                        MonoSingleton<PoolManager>.Instance.BombAppearEffect_Pool.GetObject()
                            .Spawn(null, slot.transform.position);
                        MonoSingleton<FieldAssistant>.Instance.AddPowerupWithDelay(slot.x, slot.y,
                            UnityEngine.Random.Range(0, 2));
                    }

                    yield return wait_100;
                }

                yield return new WaitForSeconds(1.1f);
                yield return StartCoroutine(CollapseAllPowerups());
            }
        }

        /// <summary>
        /// Truncates the time to whole seconds, and each powerup costs 5 s. A batch is
        /// min(ceil(time / 5), 6). For 32 s: the first batch makes 6 powerups and leaves 2 s, and
        /// the next makes 1 and clamps time to 0. Any remainder under 1 s is dropped to 0.
        /// </summary>
        protected virtual IEnumerator ConvertLeftTimeToPowerups()
        {
            yield return StartCoroutine(CollapseAllPowerups());

            var count = 0;
            var wait_100 = new WaitForSeconds(0.1f);
            TimeLeft = (int) TimeLeft;

            while (TimeLeft > 0)
            {
                count = Mathf.Min(Mathf.CeilToInt(TimeLeft / 5f), 6);
                while (count > 0)
                {
                    count--;
                    TimeLeft = Mathf.Max(0, TimeLeft - 5);
                    if (TimeLeft < 1)
                        TimeLeft = 0;
                    var slot = MonoSingleton<FieldAssistant>.Instance.GetRandomSlotToReplaceChip();
                    if (slot)
                    {
                        MonoSingleton<AudioAssistant>.Instance.Shot("CreateBomb");
                        var effect = MonoSingleton<PoolManager>.Instance.BombAppearEffect_Pool.GetObject()
                            .Spawn(null, slot.transform.position);
                        MonoSingleton<FieldAssistant>.Instance.AddPowerupWithDelay(slot.x, slot.y,
                            UnityEngine.Random.Range(0, 2), effect.GetActualDuration() / 2f);
                    }

                    yield return wait_100;
                }

                yield return new WaitForSeconds(1.1f);
                yield return StartCoroutine(CollapseAllPowerups());
            }
        }

        /// <summary>
        /// Waits for the board to become idle, then collects rainbows followed by bombs. It sets
        /// the tournament multiplier to 1.5 and triggers each powerup that still exists, 0.2 s
        /// apart: rainbows through DestroyLikeBomb, bombs through DestroyChip. It ends only when
        /// the board is idle again.
        /// </summary>
        protected virtual IEnumerator CollapseAllPowerups()
        {
            while (!MonoSingleton<SessionAssistant>.Instance.CanIWait())
                yield return 0;

            var powerups = FindRainbows();
            powerups.AddRange(FindBombs());
            MonoSingleton<SessionAssistant>.Instance.EventCount++;

            powerups.Sort((a, b) => UnityEngine.Random.value > 0.5f ? 1 : 0);

            _tPointsMultiplier = 1.5f;

            for (var i = 0; i < powerups.Count; i++)
            {
                if (powerups[i])
                {
                    // Clears lockDestroy so the chip can actually be destroyed now.
                    powerups[i].lockDestroy = false;
                    if (powerups[i].powerup == Chip.PowerupType.Rainbow)
                    {
                        var rb = powerups[i].GetComponent<Rainbow>();
                        if (rb != null) rb.DestroyLikeBomb();
                    }
                    else
                    {
                        powerups[i].DestroyChip();
                    }

                    yield return new WaitForSeconds(0.2f);
                }
            }

            while (
                !MonoSingleton<SessionAssistant>.Instance
                    .CanIWait()) //special for mega bomb, because of its long destruction time 
                yield return 0;
        }


        #endregion

        /// <summary>
        /// Collects the chip of every live bomb on the field, skipping destroyed entries.
        /// FindRainbows does the same for rainbows.
        /// </summary>
        public List<Chip> FindBombs()
        {
            var bombs = new List<Chip>();

            var fieldBombs = MonoSingleton<FieldAssistant>.Instance.allBombs;
            foreach (var bomb in fieldBombs)
                if (bomb)
                    bombs.Add(bomb.GetChip());

            return bombs;
        }

        public List<Chip> FindRainbows()
        {
            var rainbows = new List<Chip>();

            var fieldRainbows = MonoSingleton<FieldAssistant>.Instance.allRainbows;
            foreach (var rainbow in fieldRainbows)
                if (rainbow)
                    rainbows.Add(rainbow.GetChip());

            return rainbows;
        }

        /// <summary>
        /// Returns the first mini-logic of type T in creation order, or null if there is none.
        /// </summary>
        public T GetMiniLogic<T>() where T : LevelMiniLogic
        {
            return _miniLogics.Find(x => x is T) as T;
        }


        protected int GetStarsCount()
        {
            // Always returns 1, whatever the player achieved.
            return 1;
        }

        /// <summary>
        /// Scales moves plus powerups by a random factor between 1.2 and 2, then rounds. For
        /// example, 5 moves and 3 powerups with a factor of 1.5 give 12 coins.
        /// </summary>
        protected int GetCoinsCount(int movesCount, int powerupCount)
        {
            return Mathf.RoundToInt((movesCount + powerupCount) * UnityEngine.Random.Range(1.2f, 2f));
        }

        /// <summary>
        /// Adds the points to the total at once and only then plays the flying animation, so
        /// TournamentPoints already includes them while it runs.
        /// </summary>
        public void AddTournamentPoints(int points, Vector3 startPos, FlyingElementAnimType flyingElementAnimType)
        {
            _tournamentPoints += points;
            UIMainController.Instance.GetWindow<UIMatch3Window>("Match3Window")
                .PlayTournamentPointsAnim(points, startPos, flyingElementAnimType);
        }
    }
}
