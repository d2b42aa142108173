/*
 * Drives one match-3 play session: starting, pausing, resuming and ending it, owning the level
 * logic component, and running three background coroutines that auto-match ready lines, show hints
 * and shuffle a board that has no moves. Integer lock counters (animate, matching, gravity,
 * processing, waiting) are raised and lowered through Animate, Matching and direct writes, and the
 * Can... checks read them to decide when each phase may run. FindMoves probes the board by
 * temporarily swapping neighbouring chips and asking each SlotForChip for a match. MatchSolution
 * turns a found line into either a bomb collapse or per-chip matches. EventCount rises on session
 * start, on each match and on each shuffle pass, and the hint and shuffle routines act only when
 * it has grown since their last run. StartSession must run before the routines and logic-dependent
 * members are used, and SoftReset stops all coroutines and destroys the logic.
 */
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System;
using Match3Engine.NewFUE;
using UnityEngine;

namespace Match3Engine
{

    /// <summary>
    /// Single scene-wide instance through MonoSingleton; the coroutines it starts belong to this
    /// component, so StopAllCoroutines in DeInitialize ends all three loops at once.
    /// </summary>
    public class SessionAssistant : MonoSingleton<SessionAssistant>
    {

        /// <summary>
        /// One matched line as reported by SlotForChip.MatchAnaliz: x, y is the anchor cell, and h
        /// and v tell which directions form the line.
        /// </summary>
        public class Solution
        {
            public int count;       // match3 - 3, match4 - 4
            /// <summary>
            /// Summed into Move.potencial and compared when choosing which solution to act on; the
            /// higher value wins.
            /// </summary>
            public int potencial;   // match3 - 3, match4 - 7 or (4 + 3)...
            public int id;      // chip.id for match chips!
            public int x;
            public int y;
            public bool v;
            public bool h;

            /// <summary>
            /// Cell counts from the anchor toward lower (neg) and higher (pos) indices; ShowHint
            /// walks from x - negH to x + posH and from y - negV to y + posV inclusive.
            /// </summary>
            public int posV, negV;
            public int posH, negH;
        }

        /// <summary>
        /// A candidate swap of two neighbouring cells built by FindMoves; to is always the cell at
        /// x + 1 or y + 1 from the from cell.
        /// </summary>
        public class Move
        {
            public int fromX;
            public int fromY;
            public int toX;
            public int toY;
            /// <summary>
            /// The stronger of the two solutions found while swapped, or null when the swap makes
            /// no line; callers drop moves whose solution is null.
            /// </summary>
            public Solution solution;
            /// <summary>
            /// Sum of the potencials of the solutions at both cells while swapped; zero when
            /// neither cell forms a line.
            /// </summary>
            public int potencial;
            public bool powerup;
        }

        public class BombSolution : Solution
        {
            public Slot[] slots;
        }

        /// <summary>
        /// Static, so it is reached through the class rather than the instance; StartSession
        /// replaces it with a fresh component and DeInitialize destroys it. As a Unity component, a
        /// destroyed instance compares equal to null, which MovesCount and TimeLeft rely on.
        /// </summary>
        public static CollectLevelLogic logic;

        /// <summary>
        /// The counters below act as locks: nonzero means that phase is in progress, and the
        /// Conditions methods combine them. They are plain running sums with no clamping, so every
        /// raise needs a matching release, or the phases they guard stay blocked until FullReset
        /// zeroes them.
        /// </summary>
        [HideInInspector]
        public int animate; // characteristic of the lock of every movgment 
        [HideInInspector]
        public int matching; // characteristic of the lock of the combo changing
        [HideInInspector]
        public int gravity; // characteristic of the gravity process
        [HideInInspector]
        public int processing; // characteristic obtained onlu during combo - Combo
        [HideInInspector]
        public int changes;
        [HideInInspector]
        public int waiting; // characteristic responsible for dynamic actions put on hold
        /// <summary>
        /// Last value handed out by GetMovementID; MatchSolution places a bonus at the chip with
        /// the largest movementID.
        /// </summary>
        [HideInInspector]
        public int lastMovementId;
        //characteristic of all movings in the game
        [HideInInspector]
        public bool isPlaying; // characteristic to signal whether the game is started

        /// <summary>
        /// Slot lists grouped by a Type key, created on demand by GetSelectedSlots and emptied on
        /// every SoftReset.
        /// </summary>
        public Dictionary<Type, List<Slot>> SelectedSlots = new Dictionary<Type, List<Slot>>();


        //number of possible moves
        public int MovesCount
        {
            // Reports 0 when no live logic exists, for example before the first StartSession or
            // after DeInitialize destroyed it.
            get
            {
                if (logic != null)
                {
                    return logic.MovesCount;
                }
                else
                {
                    return 0;
                }
                
            }
            // Writes straight through to the logic; Shuffle uses it to put the move count back
            // after a level reload.
            set
            {
                logic.MovesCount = value;
            }
        }

        public float TimeLeft
        {
            // Uses Unity's bool conversion, so a missing or destroyed logic yields 0.
            get
            {
                if (logic)
                {
                    return logic.TimeLeft;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Raised by StartSession, each MatchSolution and each shuffle pass, and set back to 0 by
        /// SoftReset. The hint and shuffle routines remember the last value they acted on and run
        /// again only after it grows.
        /// </summary>
        public int EventCount { get; set; }

        /// <summary>
        /// When false, ShowingHintRoutine idles one frame at a time instead of waiting out the hint
        /// delay.
        /// </summary>
        [HideInInspector]
        public bool showHint = true;

        public bool IsPlaying
        {
            get
            {
                return isPlaying;
            }
        }

        public bool _debug;
        /// <summary>
        /// MatchSolution does nothing while this is false; StartSession sets it, and EndSession and
        /// FullReset clear it.
        /// </summary>
        public bool canMatchSolution;
        /// <summary>
        /// When false, runs of four or more are cleared chip by chip instead of collapsing into a
        /// bomb; changed through CanMatchingBombs.
        /// </summary>
        public bool canMatchBombs = true;   

        /// <summary>
        /// Zeroes every lock counter and the movement id before SoftReset, then leaves the session
        /// stopped. Afterwards all Conditions checks pass again.
        /// </summary>
        public void FullReset()
        {
            animate = 0;
            gravity = 0;
            matching = 0;
            processing = 0;
            changes = 0;
            waiting = 0;
            lastMovementId = 0;

            SoftReset();

            isPlaying = false;
            canMatchSolution = false;
            showHint = true;
        }

        /// <summary>
        /// Clears per-session state without touching the lock counters. DeInitialize stops this
        /// component's coroutines and destroys the logic, any tutorial is stopped, and the
        /// selected-slot lists are emptied.
        /// </summary>
        public void SoftReset()
        {
            EventCount = 0;
            DeInitialize();
            FUEController.StopTutor();

            SelectedSlots.Clear();
        }

        /// <summary>
        /// Returns the stored list itself, creating an empty one for a new type, so changes a
        /// caller makes are kept until the next SoftReset.
        /// </summary>
        public List<Slot> GetSelectedSlots(Type t)
        {
            if (!SelectedSlots.ContainsKey(t))
            {
                SelectedSlots.Add(t, new List<Slot>());
            }
            return SelectedSlots[t];
        }

        /// <summary>
        /// A slot counts as locked if it is marked locked or if its cell has any blocks, lock or
        /// honey layer. Transporters count only when withoutTransporters is true; with the default
        /// false they never lock a slot.
        /// </summary>
        public bool IsSlotLocked(Slot slot, bool withoutTransporters = false)
        {

            if (slot.locked) //BlackSlot
            {
                return true;
            }

            Field field = FieldAssistant.Instance.field;

            if (field.blocks[slot.x, slot.y] > 0) //Blocked
            {
                return true;
            }

            if (field.lockchip[slot.x, slot.y] > 0) //Lock
            {
                return true;
            }

            if (field.honey[slot.x, slot.y] > 0) //Honey
            {
                return true;
            }

            if (withoutTransporters && field.transporters[slot.x, slot.y] > 0) //Transporters
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Order matters here. SoftReset first clears the previous session's coroutines and logic.
        /// The new logic must be initialized before boosters are placed and MovesCount is read for
        /// the HUD. The three routines start last, so they see the finished board.
        /// </summary>
        public void StartSession(int levelNum = 1)
        {
            SoftReset();

            HUDController.Instance.ResetToInitialState();

            isPlaying = true;
            canMatchSolution = true;

            logic = gameObject.AddComponent<CollectLevelLogic>();

            logic.ABLevelData = LevelLoadController.Instance.ABLevelData;
            logic.Initialize(levelNum, FieldAssistant.Instance.fieldData);

            // Raising EventCount to 1 lifts it above the routines' starting marks of 0, so the
            // first shuffle check and the first hint can run.
            EventCount++;

            // The tutorial is skipped in infinity mode.
            if (LevelLoadController.Instance.SequenceMode != LevelSequenceMod.InfinityMode)
            {
                StartFUE();
            }

            logic.AddBoostersOnField();

            switch (LevelLoadController.Instance.SequenceMode)
            {
                case LevelSequenceMod.FUEMode:
                    HUDController.Instance.SetNoLevelNum();
                    break;

                case LevelSequenceMod.DailyChallangeMode:
                    HUDController.Instance.SetSeqLevelNum(
                        LevelLoadController.Instance.CurrSequenceNum,
                        LevelLoadController.Instance.CurrSequenceLength);
                    break;

                case LevelSequenceMod.InfinityMode:
                    HUDController.Instance.SetInfLevelNum();
                    break;

                default:
                    HUDController.Instance.SetLevelNum(levelNum);
                    break;
            }


            HUDController.Instance.SetMovesCount(MovesCount);
            ControlAssistant.Instance.UnlockInput();

            // Makes the first shuffle check run without the one-second wait and, if a shuffle is
            // needed, perform it silently without the popup.
            _checkStartShuffle = true;
            StartCoroutine(ShowingHintRoutine());
            StartCoroutine(ShuffleRoutine());
            StartCoroutine(FindingSolutionsRoutine());
		    
            if(ResourceManager.GetGeneralSettings().DebugMode)
                Debug.Log("StartSession: New Session Started");

        }

        /// <summary>
        /// StopAllCoroutines also ends the hint, shuffle and solution routines. The static logic
        /// reference keeps pointing at the destroyed component, which then compares equal to null.
        /// </summary>
        public void DeInitialize()
        {
            StopAllCoroutines();
            if (logic != null)
            {
                logic.DeInitialize();
                Destroy(logic);
            }
        }

        /// <summary>
        /// Looks up tutorial settings for the loaded level number and match-3 type. A tutor starts
        /// only when an entry exists, tutorials aren't disabled, and the entry supplies both a
        /// mechanic and a non-empty key.
        /// </summary>
        private void StartFUE()
        {

            var fueSettings = AssetBundlesLoader.Instance.GetFUESettings(null, "FUESettings");
            var fue = fueSettings.GetFUE(LevelLoadController.Instance.LoadedLevelNum,
             LevelLoadController.Instance.Match3Type, string.Empty);

            if (fue != null && !fueSettings.disableFUE)
            {
                FUEController fCon = gameObject.AddComponent<FUEController>();
                FUEMechanic mech = fue.GetMechanic(
                    LevelLoadController.Instance.Match3Type, 
                    string.Empty,
                    LevelLoadController.Instance.LoadedLevelNum);
                string key = fue.key;

                if (mech && !string.IsNullOrEmpty(key))
                {
                    fCon.StartTutor(key, mech);
                }

            }

        }

        /// <summary>
        /// Clearing isPlaying pauses auto-matching in FindingSolutionsRoutine, keeps ShuffleRoutine
        /// from shuffling and makes MatchSolution return early; the hint routine does not check it.
        /// </summary>
        public void PauseSession()
        {
            isPlaying = false;
            ControlAssistant.Instance.LockInput();
        }

        /// <summary>
        /// Reverses PauseSession and restores the field view and HUD; it needs a live logic created
        /// by StartSession.
        /// </summary>
        public void ContinueSession()
        {
            isPlaying = true;
            logic.SoftRestart();
            FieldCamera.Instance.ShowField();
            ControlAssistant.Instance.UnlockInput();
            HUDController.Instance.HideAlice(true);
            HUDController.Instance.HideAlice(false);
            HUDController.Instance.HideInventory();
            HUDController.Instance.ShowHUD();
        }

        /// <summary>
        /// Input is locked and the field removed before SoftReset stops the routines and destroys
        /// the logic.
        /// </summary>
        public void EndSession()
        {
            isPlaying = false;
            canMatchSolution = false;
            ControlAssistant.Instance.LockInput();
            FieldAssistant.Instance.RemoveField();
            // do all other stuff to turn off the game.
            SoftReset();
        }

        #region Conditions

        /// <summary>
        /// Animation may start only while no gravity and no matching are running.
        /// </summary>
        public bool CanIAnimate()
        {
            return gravity == 0 && matching == 0;

        }

        /// <summary>
        /// Matching waits for all animation and gravity to settle.
        /// </summary>
        public bool CanIMatch()
        {
            return animate == 0 && gravity == 0;
        }

        /// <summary>
        /// Searching for solutions needs only animation to be idle; FindingSolutionsRoutine waits
        /// on this check.
        /// </summary>
        public bool CanISeachSolutions()
        {
            return animate == 0;
        }

        /// <summary>
        /// Allowed when animation and matching are idle, or at any time once gravity is already
        /// running, so a gravity phase under way may keep going.
        /// </summary>
        public bool CanIGravity()
        {
            return (animate == 0 && matching == 0) || gravity > 0;
        }

        /// <summary>
        /// Same as CanIGravity, except that any held dynamic action (waiting &gt; 0) blocks it.
        /// </summary>
        public bool CanISolveGravity()
        {
            return waiting == 0 && ((animate == 0 && matching == 0) || gravity > 0);
        }

        /// <summary>
        /// True only when animation, matching and gravity are all idle; the shuffle and hint
        /// routines build their waits on it.
        /// </summary>
        public bool CanIWait()
        {
            return animate == 0 && matching == 0 && gravity == 0;
        }

        /// <summary>
        /// Same as CanIWait, but also requires processing to be 0.
        /// </summary>
        public bool CanIFinish()
        {
            return animate == 0 && matching == 0 && gravity == 0 && processing == 0;
        }

        #endregion

        /// <summary>
        /// Tries every pair of adjacent cells, horizontal pairs first and then vertical ones. A
        /// pair is skipped when either side has no slot or holds a block, lock, honey or snail,
        /// when a wall lies between the two cells, or when their field.chips entries are equal.
        /// Each kept pair is swapped with AnalizSwap, both cells are asked for a solution, and a
        /// second AnalizSwap puts the chips back. The returned list can hold moves with a null
        /// solution, and callers remove those.
        /// </summary>
        internal List<Move> FindMoves()
        {
            List<Move> res = new List<Move>();

            var wid = FieldAssistant.Instance.FieldWidth;
            var hei = FieldAssistant.Instance.FieldHeight;

            string typeFirst = string.Empty;
            string typeSecond = string.Empty;

            Field field = FieldAssistant.Instance.field;

            // Stops at wid - 1 so that x + 1 stays on the board.
            for (int x = 0; x < wid - 1; x++)   // убрали обмен последним с рядом   
            {
                for (int y = 0; y < hei; y++)
                {
                    //если первый и второй не пустые слоты
                    if (!field.slots[x, y])
                        continue;

                    if (!field.slots[x + 1, y])
                        continue;


                    if (field.blocks[x, y] > 0)
                        continue;

                    if (field.blocks[x + 1, y] > 0)
                        continue;


                    if (field.chips[x, y] == field.chips[x + 1, y])
                        continue;

                    if (field.wallsV[x, y])
                        continue;

                    if (field.lockchip[x, y] > 0)
                        continue;

                    if (field.lockchip[x + 1, y] > 0)
                        continue;

                    if (field.honey[x, y] > 0)
                        continue;

                    if (field.honey[x + 1, y] > 0)
                        continue;

                    if (field.snails[x, y] > 0)
                        continue;

                    if (field.snails[x + 1, y] > 0)
                        continue;

                    Move newMove = new Move();  //меняем между собой - находем потенциал

                    newMove.fromX = x;
                    newMove.fromY = y;

                    newMove.toX = x + 1;
                    newMove.toY = y;

                    // Swaps the chips so that MatchAnaliz below sees the board as it would be
                    // after the move.
                    AnalizSwap(newMove);

                    Slot slot1 = FieldAssistant.Instance.GetSlot(newMove.fromX, newMove.fromY);

                    if (!slot1)
                    {
                        Debug.LogError("[SessionAssistant.FindMoves] Cant find slot: [" + newMove.fromX + "," + newMove.fromY + "]");
                        continue;
                    }
					
                    SlotForChip sfc1 = slot1.GetComponent<SlotForChip>();

                    // An empty slot is recorded as "Berry", so an empty cell and a real "Berry"
                    // chip are treated alike by the filter at the end.
                    typeFirst = sfc1.chip != null ? sfc1.chip.chipType : "Berry";

                    Solution solution1 = sfc1.MatchAnaliz();

                    if (solution1 != null)
                    {
                        newMove.potencial += solution1.potencial;  //ложим в потенциал
                        newMove.solution = solution1;
                    }

                    Slot slot2 = FieldAssistant.Instance.GetSlot(newMove.toX, newMove.toY);

                    if (!slot2)
                    {
                        Debug.LogError("[SessionAssistant.FindMoves] Cant find slot: [" + newMove.toX + "," + newMove.toY + "]");
                        continue;
                    }

                    SlotForChip sfc2 = slot2.GetComponent<SlotForChip>();

                    Solution solution2 = sfc2.MatchAnaliz();

                    typeSecond = sfc2.chip != null ? sfc2.chip.chipType : "Berry";

                    if (solution2 != null)
                    {
                        // Example: solution1 has potencial 3 and solution2 has 7. potencial is 3
                        // here and 3 < 7, so solution2 is kept, and after the next step potencial
                        // is 10. On a tie the first cell's solution stays.
                        if (newMove.potencial < solution2.potencial || newMove.solution == null)
                        {
                            newMove.solution = solution2;
                        }
                    }


                    if (solution2 != null)
                    {
                        newMove.potencial += solution2.potencial; //ложим в потенциал
                    }

                    // This call meets the same conditions as the first one and swaps the chips
                    // back; if the first call skipped the swap, this one skips too.
                    AnalizSwap(newMove);
                    // && binds tighter than ||, so a move is kept if it scores, or if neither cell
                    // is empty or holds a "Berry" chip.
                    if ((newMove.potencial != 0 || typeFirst != "Berry" && typeSecond != "Berry"))
                    {
                        res.Add(newMove);
                    }
                }
            }

            // The vertical pass mirrors the horizontal one, using y + 1 and wallsH and stopping at
            // hei - 1.
            for (int x = 0; x < wid; x++)   // убрали обмен последним с рядом   
            {
                for (int y = 0; y < hei - 1; y++)
                {
                    //если первый и второй не пустые слоты
                    if (!field.slots[x, y])
                        continue;

                    if (!field.slots[x, y + 1])
                        continue;



                    if (field.blocks[x, y] > 0)
                        continue;

                    if (field.blocks[x, y + 1] > 0)
                        continue;



                    if (field.chips[x, y] == field.chips[x, y + 1])
                        continue;

                    if (field.wallsH[x, y])
                        continue;



                    if (field.lockchip[x, y] > 0)
                        continue;

                    if (field.lockchip[x, y + 1] > 0)
                        continue;

                    if (field.honey[x, y] > 0)
                        continue;

                    if (field.honey[x, y + 1] > 0)
                        continue;

                    if (field.snails[x, y] > 0)
                        continue;

                    if (field.snails[x, y + 1] > 0)
                        continue;

                    Move newMove = new Move();  //меняем между собой - находим потенциал

                    newMove.fromX = x;
                    newMove.fromY = y;

                    newMove.toX = x;
                    newMove.toY = y + 1;

                    AnalizSwap(newMove);

                    Slot slot1 = FieldAssistant.Instance.GetSlot(newMove.fromX, newMove.fromY);

                    if (!slot1)
                    {
                        Debug.LogError("[SessionAssistant.FindMoves] Cant find slot: [" + newMove.fromX + "," + newMove.fromY + "]");
                        continue;
                    }

                    SlotForChip sfc1 = slot1.GetComponent<SlotForChip>();

                    typeFirst = sfc1.chip != null ? sfc1.chip.chipType : "Berry";

                    Solution solution1 = sfc1.MatchAnaliz();

                    if (solution1 != null)
                    {
                        newMove.potencial += solution1.potencial;  //ложим в потенциал
                        newMove.solution = solution1;
                    }

                    Slot slot2 = FieldAssistant.Instance.GetSlot(newMove.toX, newMove.toY);

                    if (!slot2)
                    {
                        Debug.LogError("[SessionAssistant.FindMoves] Cant find slot: [" + newMove.toX + "," + newMove.toY + "]");
                        continue;
                    }

                    SlotForChip sfc2 = slot2.GetComponent<SlotForChip>();

                    Solution solution2 = sfc2.MatchAnaliz();

                    typeSecond = sfc2.chip != null ? sfc2.chip.chipType : "Berry";

                    if (solution2 != null)
                    {
                        if (newMove.potencial < solution2.potencial || newMove.solution == null)
                        {
                            newMove.solution = solution2;
                        }
                    }


                    if (solution2 != null)
                    {
                        newMove.potencial += solution2.potencial; //ложим в потенциал
                    }

                    AnalizSwap(newMove);
                    if ((newMove.potencial != 0 || typeFirst != "Berry" && typeSecond != "Berry"))
                    {
                        res.Add(newMove);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// True when some cell already forms a line on the current board, without any swap.
        /// </summary>
        public bool AnySolutionsExist()
        {
            return FindSolutions().Count > 0;
        }

        /// <summary>
        /// Asks every SlotForChip for a match in the current layout and collects the non-null
        /// results; the list is empty when nothing matches.
        /// </summary>
        List<Solution> FindSolutions()
        {
            List<Solution> res = new List<Solution>();

            Solution s;
            //Сканируем кандидатов для начала матча - слот для фишек с фишками.
            //Формируем список матчей первых фишек
            List<SlotForChip> sfcs = FieldAssistant.Instance.allSlotsForChip;

            for (int i = 0, count = sfcs.Count; i < count; i++)
            {
                s = sfcs[i].MatchAnaliz();
                if (s != null)
                {
                    res.Add(s);
                }
            }
            return res;
        }

        /// <summary>
        /// Exchanges the chips of two slots in place with SetChip and no animation. It does nothing
        /// if either slot has no chip, either chip has lockSwap set, or either slot is locked.
        /// These checks are symmetric, so calling it twice restores the board.
        /// </summary>
        private void AnalizSwap(Move move)
        {
		
            Slot slot1 = FieldAssistant.Instance.GetSlot(move.fromX, move.fromY);
            Slot slot2 = FieldAssistant.Instance.GetSlot(move.toX, move.toY);

            Chip chip1 = slot1.GetChip();
            Chip chip2 = slot2.GetChip();

            if (chip1 == null || chip2 == null)
            {
                return;
            }

            if (chip1.lockSwap || chip2.lockSwap)
            {
                return;
            }

            if (slot1.locked || slot2.locked)
            {
                return;
            }

            slot1.SetChip(chip2);
            slot2.SetChip(chip1);
        }

        /// <summary>
        /// Collects the matched line by walking outward from the anchor in each flagged direction.
        /// A walk stops at a missing slot, an empty slot, a different id or a non-matchable chip.
        /// The chip with the largest movementID marks where a bonus forms. Runs of four or more
        /// that contain a destroyable chip go to CollapseChipsToBomb, and everything else is
        /// matched chip by chip through ProcessMatch.
        /// </summary>
        public void MatchSolution(Solution solution)
        {
            if (!isPlaying)
                return;

            if (!canMatchSolution)
                return;

            if (FieldAssistant.HasInstance)
            {
                // Counting the match as an event lets the hint and shuffle routines re-check the
                // changed board.
                EventCount++;

                int x = solution.x;
                int y = solution.y;

                int w = FieldAssistant.Instance.field.width;
                int h = FieldAssistant.Instance.field.height;

                int i;

                Slot slot = FieldAssistant.Instance.GetSlot(x, y);
                Chip chip = slot.GetChip();

                int resX = -1;
                int resY = -1;
                int movementID = -1;
                Slot node;
                Chip nodeChip;

                // If the anchor chip can't match, the whole line is cancelled.
                if (!chip.IsMatcheble())
                    return;

                List<Chip> matchChips = new List<Chip>();
                List<Chip> bonusChips = new List<Chip>();
                List<Chip> healChips = new List<Chip>();

                // The walk reads the live board rather than negH/posH from the solution, so it
                // covers the whole contiguous run of equal ids in each direction.
                if (solution.h)
                {
                    for (i = x + 1; i < w; i++)
                    {
                        node = FieldAssistant.Instance.GetSlot(i, y);

                        if (!node)
                            break;

                        if (!node.GetChip())
                            break;

                        nodeChip = node.GetChip();
                        if (nodeChip.id == chip.id)
                        {
                            if (!nodeChip.IsMatcheble())
                                break;

                            // Strict > keeps the first-found chip when movementIDs are equal. The
                            // anchor is compared last, so it wins only with a strictly larger id.
                            if (nodeChip.movementID > movementID)
                            {
                                movementID = nodeChip.movementID;
                                resX = i;
                                resY = y;
                            }

                            matchChips.Add(nodeChip);

                            // Horizontal chips go to healChips and vertical ones to bonusChips,
                            // together with the anchor. The two lists are merged before a
                            // collapse, so the split only sets their order: vertical and anchor
                            // chips come first.
                            if (!nodeChip.lockDestroy && !node.locked)
                            {
                                healChips.Add(nodeChip);
                            }
                        }
                        else
                        {
                            break;
                        }

                    }
                }

                if (solution.h)
                {
                    for (i = x - 1; i >= 0; i--)
                    {
                        node = FieldAssistant.Instance.GetSlot(i, y);

                        if (!node)
                            break;

                        if (!node.GetChip())
                            break;

                        nodeChip = node.GetChip();
                        if (nodeChip.id == chip.id)
                        {
                            if (!nodeChip.IsMatcheble())
                                break;

                            if (nodeChip.movementID > movementID)
                            {
                                movementID = nodeChip.movementID;
                                resX = i;
                                resY = y;
                            }
                            matchChips.Add(nodeChip);

                            if (!nodeChip.lockDestroy && !node.locked)
                            {
                                healChips.Add(nodeChip);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                if (solution.v)
                {
                    for (i = y + 1; i < h; i++)
                    {
                        node = FieldAssistant.Instance.GetSlot(x, i);

                        if (!node)
                            break;

                        if (!node.GetChip())
                            break;

                        nodeChip = node.GetChip();
                        if (nodeChip.id == chip.id)
                        {
                            if (!nodeChip.IsMatcheble())
                                break;

                            if (nodeChip.movementID > movementID)
                            {
                                movementID = nodeChip.movementID;
                                resX = x;
                                resY = i;
                            }
                            matchChips.Add(nodeChip);

                            if (!nodeChip.lockDestroy && !node.locked)
                            {
                                bonusChips.Add(nodeChip);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                if (solution.v)
                {
                    for (i = y - 1; i >= 0; i--)
                    {
                        node = FieldAssistant.Instance.GetSlot(x, i);

                        if (!node)
                            break;

                        if (!node.GetChip())
                            break;

                        nodeChip = node.GetChip();
                        if (nodeChip.id == chip.id)
                        {
                            if (!nodeChip.IsMatcheble())
                                break;

                            if (nodeChip.movementID > movementID)
                            {
                                movementID = nodeChip.movementID;
                                resX = x;
                                resY = i;
                            }
                            matchChips.Add(nodeChip);

                            if (!nodeChip.lockDestroy && !node.locked)
                            {
                                bonusChips.Add(nodeChip);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                if (chip.movementID > movementID)
                {
                    movementID = chip.movementID;
                    resX = x;
                    resY = y;
                }

                //Добавляем основное движение матча
                matchChips.Add(chip);

                if (!chip.lockDestroy && !slot.locked)
                {
                    bonusChips.Add(chip);
                }

                // count - 4 becomes the first argument of the collapse, so a run of 4 passes 0 and
                // a run of 5 passes 1.
                if (solution.count >= 4)
                {
                    //Если хотя бы одна из фишек может бонусится
                    if (bonusChips.Count > 0 || healChips.Count > 0)
                    {
                        bonusChips.AddRange(healChips);
                        Slot attacker = slot.x == resX && slot.y == resY
                            ? slot
                            : FieldAssistant.Instance.GetSlot(resX, resY);
                        // If the chosen chip can't be destroyed or its slot is locked, the bonus
                        // moves to the slot of the first bonus chip. That is a vertical chip or
                        // the anchor if any qualified, and otherwise the first horizontal chip.
                        if (attacker.GetChip().lockDestroy || attacker.locked)
                        {
                            resX = bonusChips[0].parentSlot.slot.x;
                            resY = bonusChips[0].parentSlot.slot.y;

                        }

                        if (canMatchBombs && AnimationAssistant.HasInstance)
                        {
                            AnimationAssistant.Instance.CollapseChipsToBomb(solution.count - 4, resX, resY, bonusChips,
                                matchChips, solution);

                            // Returns once the collapse ran. Otherwise, as for three-tile runs and
                            // longer runs where no chip can become a bonus, the per-chip
                            // ProcessMatch below clears the run.
                            return;
                        }
                    }
                }

                // Each matched chip, the anchor included, is processed through its own slot.
                foreach (Chip matchChip in matchChips)
                {
                    if (matchChip.parentSlot)
                    {
                        matchChip.parentSlot.slot.ProcessMatch(true, true, solution);
                    }
                    else
                    {
                        Debug.LogError("No parentSlot in solution chip: " + matchChip.name);
                    }
                }
            }
        }

        /// <summary>
        /// Pre-increments, so after FullReset the first id handed out is 1 and every later one is
        /// larger.
        /// </summary>
        public int GetMovementID()
        {
            lastMovementId++;
            return lastMovementId;
        }

        #region Coroutine

        #region Shuffle

        /// <summary>
        /// True from StartSession until the first shuffle check finishes. While it is set, the
        /// check waits with no delay, and a needed shuffle runs without the popup.
        /// </summary>
        bool _checkStartShuffle;

        /// <summary>
        /// Endless loop that waits on CanIWait, with no delay for the start check and a reused
        /// one-second wait afterwards. It runs TryShuffle only while playing and only if EventCount
        /// grew since the last check, so an unchanged board is checked once.
        /// </summary>
        IEnumerator ShuffleRoutine()
        {
            int shuffleOrder = 0;
            float delay = 1f; 
            Utils.WaitWhile wait_1s = new Utils.WaitWhile(CanIWait, delay);


            while (true)
            {
                if (_checkStartShuffle)
                {
                    yield return new Utils.WaitWhile(CanIWait, 0f);
                }
                else
                {
                    yield return wait_1s;
                }

                if (EventCount > shuffleOrder && isPlaying)
                {
                    shuffleOrder = EventCount;
                    yield return StartCoroutine(TryShuffle(false));
                }
            }

        }

        /// <summary>
        /// The FindMoves result is pruned in place by CanMakeShuffle and then handed to Shuffle.
        /// The start-of-session shuffle is silent. Later ones show the popup, wait a second, play
        /// the sound, shuffle, hide the popup and wait half a second. isPlaying is set back to true
        /// because Shuffle clears it.
        /// </summary>
        IEnumerator TryShuffle(bool force)
        {
            var moves = FindMoves();
            if (CanMakeShuffle(force, moves))
            {
                if (_checkStartShuffle)
                {
                    _checkStartShuffle = false;
                    yield return StartCoroutine(Shuffle(false, moves));
                    isPlaying = true;
                }
                else
                {
                    HUDController.Instance.ShowShufflePopup();
                    yield return new WaitForSeconds(1f);
                    AudioAssistant.Instance.Shot("Shuffle", 0f);
                    yield return StartCoroutine(Shuffle(force, moves));
                    HUDController.Instance.HideShufflePopup();
                    yield return new WaitForSeconds(0.5f);
                    isPlaying = true;
                }
            }
            else
            {
                // Nothing to shuffle, so from now on the checks use the one-second wait.
                _checkStartShuffle = false;
            }

        }

        /// <summary>
        /// Removes moves without a solution from the caller's list, so the list passed on to
        /// Shuffle holds only moves that form a line.
        /// </summary>
        bool CanMakeShuffle(bool force, List<Move> moves)
        {
            for (int i = moves.Count - 1; i >= 0; i--)
            {
                if (moves[i] == null || moves[i].solution == null)
                {
                    moves.RemoveAt(i);
                }
            }

            // Any real move blocks the shuffle unless it is forced. A free bomb or a swappable
            // rainbow blocks it even when forced.
            if (moves.Count > 0 && !force)
                return false;
			
            foreach (Bomb b in FieldAssistant.Instance.allBombs)
            {
                if (b && b.GetChip().parentSlot && b.GetChip().parentSlot.slot &&
                    FieldAssistant.Instance.IsChipFree(b.GetChip().parentSlot.slot, false)
                    )
                {
                    return false;
                }
            }
			
            foreach (Rainbow r in FieldAssistant.Instance.allRainbows)
            {
                if (r && r.GetChip().parentSlot && r.GetChip().parentSlot.slot &&
                    FieldAssistant.Instance.IsRainbowCanSwap(r.GetChip().parentSlot.slot)
                    )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Repeatedly scatters free chips among unlocked slots until the board has at least one
        /// move and no ready-made line. force guarantees at least one pass even when a move already
        /// exists. Chips are repositioned at once and animated into place at the end.
        /// </summary>
        IEnumerator Shuffle( bool force, List<Move> moves )
        {
            isPlaying = false;

            var solutions = FindSolutions();

            List<SlotForChip> availSlots = new List<SlotForChip>();
            var sfc = FieldAssistant.Instance.allSlotsForChip;

            // Slots that FieldAssistant.IsSlotLocked rejects are left out, so their chips never
            // move.
            for (int i = 0, count = sfc.Count; i < count; i++)      // получаем список слотов для переменш
            {
                if (!FieldAssistant.Instance.IsSlotLocked(sfc[i].slot))
                {
                    availSlots.Add(sfc[i]);
                }
            }

            int counter = 50;
            // Example: 2 moves and 0 solutions ends the loop, while 2 moves and 1 solution
            // shuffles again because a line would match on its own. force is cleared inside, so it
            // only affects the first pass.
            while (force || (moves.Count == 0 || solutions.Count > 0))  // если не был запушен самим игроком
            {
                force = false;
                // Every pass counts as an event, so after a shuffle the hint and shuffle routines
                // re-check the board.
                EventCount++;
                int rand = 0;
                for (int i = 0; i < availSlots.Count; i++)
                {
                    // The integer overload of Random.Range excludes its upper bound, so the
                    // partner is drawn from the slots before i.
                    rand = UnityEngine.Random.Range(0, i - 1);

                    // Chips are swapped when both sides hold a chip that IsChipFree accepts.
                    // Otherwise a free chip may move into an empty, unlocked slot on the other
                    // side, in either direction.
                    bool sChip = availSlots[i].chip && FieldAssistant.Instance.IsChipFree(availSlots[i].slot, true); // можем взять фишку для перемещенния
                    bool rChip = availSlots[rand].chip && FieldAssistant.Instance.IsChipFree(availSlots[rand].slot, true); // можем взять фишку для перемещенния

                    // меняем местами фишки если есть 
                    if (sChip && rChip != false) // тут не ограничения, так как при перемещении могут случаться перемещения локов, так что мы не можем утверждать что тут вдруг оказался лок
                    {
                        AnimationAssistant.Instance.SwapTwoItemNowForShuffle(availSlots[i].chip, availSlots[rand].chip); // этот метод нужен для перемешки
                    }
                    else if (sChip && availSlots[rand].chip == null && !FieldAssistant.Instance.IsSlotLocked(availSlots[rand].slot)) // тут ставим ограничения на локировку
                    {
                        AnimationAssistant.Instance.MoveItemNowForShuffle(availSlots[i].chip, availSlots[rand]); // этот метод нужен для перемешки
                    } 
                    else if (rChip && availSlots[i].chip == null  && !FieldAssistant.Instance.IsSlotLocked(availSlots[i].slot)) // тут ставим ограничения на локировку, однако лок может быть слотом
                    {
                        AnimationAssistant.Instance.MoveItemNowForShuffle(availSlots[rand].chip, availSlots[i]); // этот метод нужен для перемешки
                    }
                }

                yield return null; // травим комбо
                moves = FindMoves();
                for (int i = moves.Count - 1; i >= 0; i--)
                {
                    if (moves[i] == null || moves[i].solution == null)
                    {
                        moves.RemoveAt(i);
                    }
                }

                solutions = FindSolutions();
                yield return null;

                // Before reloading, the moves left and the collection progress are read, and after
                // the reload they are written back. StopAllCoroutines also stops this routine, but
                // the rest of this block still runs because it has not yielded again.
                if (--counter <= 0)     // если 50 попыток не удалось
                {
                    // нужна перезагрузка уровня
                    //иначе все зависнет
                    StopAllCoroutines();
                    HUDController.Instance.HideShufflePopup();

                    var movesCount = MovesCount; // сохранили число ходов
                    var collec = logic.Collecting;
                    LevelLoadController.Instance.LoadCurrLevel();
                    FieldCamera.Instance.HideField();
                    FieldCamera.Instance.ShowField();
                    MovesCount = movesCount;
                    logic.Collecting = collec;
                    isPlaying = true;

                    yield break;
                }
            }

            // shuffled is cleared on every chip. Only chips moved away from their slot are
            // animated: a 0.5 s tween back with FadeOut, then FadeIn after 0.3 s and Idle after
            // another 0.2 s.
            List<Chip> chips = new List<Chip>();

            foreach (SlotForChip s in FieldAssistant.Instance.allSlotsForChip)
            {
                if (s.chip)
                {
                    s.chip.shuffled = false;
                    if (s.chip.transform.position != s.transform.position)
                    {
                        chips.Add(s.chip);
                    }
                }
            }

            foreach (Chip chip in chips)
            {
                chip.transform.DOMove(chip.parentSlot.transform.position, 0.5f).SetEase(Ease.InOutQuad);
                chip.PlayAnimation("FadeOut");
            }
            yield return new WaitForSeconds(0.3f);
            foreach (Chip chip in chips)
            {
                chip.PlayAnimation("FadeIn");
            }
            yield return new WaitForSeconds(0.2f);
            foreach (Chip chip in chips)
            {
                chip.PlayAnimation("Idle");
            }
        }

        #endregion

        #region ShowHint

        /// <summary>
        /// Waits five seconds, gated by CanIWait, and shows a hint only when EventCount has grown
        /// since the last hint, so one board state gets one hint.
        /// </summary>
        IEnumerator ShowingHintRoutine()
        {
            int hintOrder = 0;
            float delay = 5;
            Utils.WaitWhile wait_5s = new Utils.WaitWhile(CanIWait, delay);

            while (true)
            {
                if (showHint)
                {
                    yield return wait_5s;
                    if (EventCount > hintOrder)
                    {
                        hintOrder = EventCount;
                        ShowHint();
                    }
                }
                else
                {
                    yield return null;
                }
            }

        }

        /// <summary>
        /// Picks a random move that forms a line, not the one with the highest potencial. It
        /// flashes the line's chips and the two swap cells, tagging each flash with the current
        /// EventCount. When there is no such move it returns, logging only if there are no bombs or
        /// rainbows either.
        /// </summary>
        private void ShowHint()
        {
            var movesList = FindMoves();
            for (int i = movesList.Count - 1; i >= 0; i--)
            {
                if (movesList[i] == null || movesList[i].solution == null)
                {
                    movesList.RemoveAt(i);
                }
            }

            if (movesList.Count == 0)
            {
                if (FieldAssistant.Instance.allBombs.Count == 0 && FieldAssistant.Instance.allRainbows.Count == 0)
                    Debug.Log("[SessionAssistant.ShowHint] : moves.Count == 0");
                return;
            }

            Move bestMove = movesList[UnityEngine.Random.Range(0, movesList.Count)];

            if (bestMove.solution == null)
            {
                Debug.Log("[SessionAssistant.ShowHint] : bestMove.solution == null");
                return;
            }

            // Line cells come from negH/posH and negV/posV around the solution anchor, and the
            // anchor itself is skipped in these loops.
            if (bestMove.solution.h)
            {
                for (int i = bestMove.solution.x - bestMove.solution.negH; i <= bestMove.solution.x + bestMove.solution.posH; i++)
                {
                    if (i != bestMove.solution.x) //BestMove.X уже подсвечен в коде ниже
                    {
                        FieldAssistant.Instance.GetSlot(i, bestMove.solution.y).GetChip().Flashing(EventCount);
                    }
                }
            }

            if (bestMove.solution.v)
            {
                for (int i = bestMove.solution.y - bestMove.solution.negV; i <= bestMove.solution.y + bestMove.solution.posV; i++)
                {
                    if (i != bestMove.solution.y) //BestMove.Y уже подсвечен в коде ниже
                    {
                        FieldAssistant.Instance.GetSlot(bestMove.solution.x, i).GetChip().Flashing(EventCount);
                    }
                }
            }

            // Each swap cell flashes unless it is the anchor cell; an empty cell there is skipped.
            if (bestMove.fromX != bestMove.solution.x || bestMove.fromY != bestMove.solution.y)
            {
                Chip c = FieldAssistant.Instance.GetSlot(bestMove.fromX, bestMove.fromY).GetChip();

                if (c)
                {
                    c.Flashing(EventCount);
                }
                
            }

            if (bestMove.toX != bestMove.solution.x || bestMove.toY != bestMove.solution.y)
            {
                Chip c = FieldAssistant.Instance.GetSlot(bestMove.toX, bestMove.toY).GetChip();

                if (c)
                {
                    c.Flashing(EventCount);
                }
                
            }

        }

        #endregion

        #region Solutions

        /// <summary>
        /// Auto-matches lines that exist without a move, always taking the highest potencial; on a
        /// tie the first one listed wins. counter counts consecutive passes with the same non-zero
        /// solution count. The first five repeats run within the same frame, from the sixth on each
        /// pass waits a frame, and at the sixteenth the routine ends for the rest of the session.
        /// Example: counts 3, 3, 3 give counter 0, 1, 2.
        /// </summary>
        IEnumerator FindingSolutionsRoutine()
        {
            int counter = 0;
            int solutionsCount = 0;
            int prevSolutionsCount = 0;

            Utils.WaitWhile wait_searchSolutions = new Utils.WaitWhile(CanISeachSolutions, 0.1f);

            while (true)
            {
                if (isPlaying)
                {
                    var solutions = FindSolutions();
                    solutionsCount = solutions.Count;

                    if (solutionsCount > 0)
                    {
                        if (solutionsCount == prevSolutionsCount)
                        {
                            counter++;

                            if (counter > 5)
                                yield return 0;

                            if (counter > 15)
                                yield break;
                        }
                        else
                        {
                            counter = 0;
                        }

                        prevSolutionsCount = solutionsCount;
                        // A changed count reset counter above; either way the count is remembered
                        // for the next comparison.
                        Solution bestSolution = solutions[0];
                        foreach (Solution s in solutions)
                        {
                            if (s.potencial > bestSolution.potencial)
                                bestSolution = s;
                        }

                        MatchSolution(bestSolution);
                    }
                    else
                    {
                        prevSolutionsCount = 0;
                        // With nothing to match, the routine waits on CanISeachSolutions with a
                        // 0.1 s delay before searching again.
                        yield return wait_searchSolutions;
                    }
                }
                else
                {
                    // While paused, it checks again on the next frame.
                    yield return 0;
                }
            }
            
        }

        #endregion

        #endregion

        /// <summary>
        /// Локает матчинг во всех комбо до тех пор, пока комбо не остановится во всех слотах 
        /// Таким образом не получится стопнуть комбо на полпути
        /// </summary>
        public void Matching( int addValue )
        {
            // addValue may be negative; the sum is not clamped, so raises and releases must
            // balance for CanIAnimate, CanIGravity and CanIWait to pass again.
            matching += addValue;
        }

        /// <summary>
        /// Сцена всего - локает комбо по сути каждый раз на фулл
        /// </summary>
        public void Animate( int addValue )
        {
            // Adds addValue, which may be negative, to the animate lock. While it is nonzero,
            // CanIMatch, CanISeachSolutions, CanIWait and CanIFinish all fail.
            animate += addValue;
        }

        /// <summary>
        /// Статус просмотра бомб во время комбо / спец способностей
        /// </summary>
        public void CanMatchingBombs(bool status)
        {
            // Read by MatchSolution for every run of four or more.
            canMatchBombs = status;
        }

    }

}
