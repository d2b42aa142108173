/*
 * Plays a loaded match-3 level automatically, one move per pass of a coroutine. Each pass takes
 * the session's candidate swaps, adds bomb and rainbow moves built here, and then runs a chain of
 * scoring passes. Each scoring pass adds weighted counts of goal items into every move's
 * `potencial`, and the highest score is performed as a tap or a swap. After each move the bot
 * waits for the board to settle and checks for level completion. On completion it records stats,
 * resets the session and schedules `Restart` or `NextLevel` by name; both call `Work`, which sets
 * `collectLogic` and starts a new `WorkRoutine`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Match3Engine
{
	/// <summary>
	/// Unity component that drives the bot; its public fields are set in the Inspector and `Work`
	/// is its entry point.
	/// </summary>
	public class Bot : MonoBehaviour
	{
		#region ctor

		public Bot()
		{
		}

		#endregion

		#region params

		/// <summary>
		/// Inspector entry giving the move budget for one level number. `WorkRoutine` uses 200
		/// moves when no entry matches the loaded level.
		/// </summary>
		[Serializable]
		public class LevelLimit
		{
			public int levelNum;
			public int movesLimit;
		}

		/// <summary>
		/// Number of replays of the same level after its first completion. `elapsed` is incremented
		/// on each completion and `Restart` is scheduled while `elapsed &lt;= Loops`. With Loops =
		/// 1 the level is played twice: 1 &lt;= 1 restarts, then 2 &lt;= 1 falls through to the
		/// `AllLevels` check.
		/// </summary>
		public int Loops = 1;

		/// <summary>
		/// Searched by `levelNum` at the start of each run; with duplicate level numbers,
		/// `List.Find` takes the first match.
		/// </summary>
		public List<LevelLimit> LevelsLimits;

		/// <summary>
		/// Passed to `Utils.WaitFor` after every move, so a larger value slows the bot and gives
		/// cascades more time to finish.
		/// </summary>
		public float MovesDelay = 0.5f;
		/// <summary>
		/// When set, `NextLevel` is scheduled once the `Loops` replays are used up. When clear, no
		/// further level is scheduled.
		/// </summary>
		public bool AllLevels;

		/// <summary>
		/// Scoring weights. Each scoring pass multiplies the number of targets a move is expected
		/// to hit by one of these, so raising a weight makes the bot favour that goal. `BombCost`
		/// is the bonus per matched chip beyond three.
		/// </summary>
		[Space]
		public int BombCost = 3;
		public int ChipCost = 3;
		public int GrassCost = 3;
		public int JuiceCost = 3;
		/// <summary>
		/// Weight per locked juice slot caught in a bomb or rainbow blast, used only by
		/// `CalcMovesPotencialForUnlockJuices`.
		/// </summary>
		public int JuiceUnlockCost = 8;
		/// <summary>
		/// Extra weight per counted juice when the matched cell under it is locked, added on top of
		/// `JuiceCost`.
		/// </summary>
		public int ChipUnderJuiceUnlockCost = 8;
		public int BlockCost = 3;
		public int StoneCost = 3;
		public int HoneyCost = 3;
		public int FruitboxCost = 3;
		public int BottleCost = 3;
		public int IceCost = 3;
		public int JewelCost = 3;
		public int LizardFallCost = 3;
		public int LockCost = 3;
		#endregion

		#region fields

		/// <summary>
		/// Set to the last Bot whose `Work` ran.
		/// </summary>
		private static Bot WorkingInstance;
		/// <summary>
		/// Session goal logic, taken from `SessionAssistant.logic` in `Work`. `WorkRoutine` reads
		/// its `Collecting` array for chip scoring and stats, so `Work` must run before the
		/// routine.
		/// </summary>
		private CollectLevelLogic collectLogic;

		/// <summary>
		/// Completions of the current level number. It is incremented on each completion and reset
		/// only by `NextLevel`.
		/// </summary>
		private int elapsed;
		/// <summary>
		/// Move budget given at the start of the run, kept so the moves spent can be computed at
		/// completion.
		/// </summary>
		private int currMovesLimit;
		#endregion
		
		/// <summary>
		/// Main loop, one move per pass. The steps are: gather candidate moves, add bomb and
		/// rainbow moves, score them, perform the best, wait for the board to settle, then handle
		/// completion. The loop runs while the session reports moves left.
		/// </summary>
		IEnumerator WorkRoutine()
		{
			// Picks the budget for the loaded level, defaulting to 200, and writes it straight
			// into the session so the run is not bound by the level's own move count. `TimeLeft`
			// is set high for the same reason on timed levels.
			var limit = LevelsLimits.Find(x => x.levelNum == LevelLoadController.Instance.LoadedLevelNum);
			currMovesLimit = limit == null ? 200 : limit.movesLimit;
			SessionAssistant.Instance.MovesCount = currMovesLimit;
			SessionAssistant.logic.TimeLeft = 2000f;
			while (SessionAssistant.Instance.MovesCount > 0)
			{
				// While the session is not in play, the loop waits one frame and checks again
				// rather than scanning a board in motion.
				if (!SessionAssistant.Instance.IsPlaying)
				{
					yield return 0; continue;
				}
				var moves = SessionAssistant.Instance.FindMoves();
				// Walks backwards so `RemoveAt` does not shift entries that have not been checked
				// yet. Every later pass dereferences `move.solution`, so entries without one must
				// go.
				for (var c = moves.Count - 1; c >= 0; c--)
				{
					if (moves[c] == null || moves[c].solution == null)
					{
						moves.RemoveAt(c);
					}
				}

				// Read before any moves are appended, so the bomb and rainbow lists are only built
				// when the field holds such chips.
				var hasBombs = FieldAssistant.Instance.allBombs.Count > 0;
				var hasRainbows = FieldAssistant.Instance.allRainbows.Count > 0;
				if (moves.Count > 0)
				{
					foreach (var move in moves)
					{
						// Bonus for long matches, applied before powerup moves are appended so
						// those never receive it. A 5-chip match with BombCost 3 gains (5 - 3) * 3
						// = 6.
						if (move.solution.count > 3)
						{
							move.potencial += (move.solution.count - 3) * BombCost;
						}
					}
				}

				if (hasBombs)
				{
					var bombMoves = FindBombMoves();
					moves.AddRange(bombMoves);
				}

				if (hasRainbows)
				{
					var rainbowMoves = FindRainbowMoves();
					moves.AddRange(rainbowMoves);
				}

				// With nothing to play, the bot waits for play to resume and for either a rise in
				// `EventCount` past the value captured here or 2 seconds. It then waits a further
				// 0.1 s and rescans.
				if (moves.Count == 0)
				{
					Debug.Log("[Bot] : Moves.Count == 0 WAIT Suffle");
					var eventCount = SessionAssistant.Instance.EventCount;
					var startTime = Time.time;
					var wait_shuffle = new WaitUntil(() => SessionAssistant.Instance.IsPlaying &&
						(SessionAssistant.Instance.EventCount > eventCount || Time.time - startTime > 2));
					yield return wait_shuffle;
					yield return new WaitForSeconds(0.1f);
				}
				else
				{
					// All scoring passes only add to `potencial`, so their order does not change
					// the result. Goals already met are skipped, and the remaining amount caps the
					// count: need 10 with 7 collected passes 3.
					foreach (var chip in collectLogic.Collecting)
					{
						if (chip.collected >= chip.need) continue;
						CalcMovesPotencialForChipsCollect(moves, chip.id, chip.need - chip.collected, ChipCost);
					}

					if (FieldAssistant.Instance.HasCachedItems(typeof(Photo)))
					{
						CalcMovesPotencialForPhotoCollect(moves, GrassCost);
					}

					// Juices in unlocked slots are scored by `CalcMovesPotencialForJuiceCollect`;
					// juices in locked slots are scored by `CalcMovesPotencialForUnlockJuices` and
					// only for blast moves.
					if (FieldAssistant.Instance.allJuices.Count > 0)
					{
						CalcMovesPotencialForJuiceCollect(moves, JuiceCost, ChipUnderJuiceUnlockCost);
						CalcMovesPotencialForUnlockJuices(moves, JuiceUnlockCost);
					}

					if (FieldAssistant.Instance.HasCachedItems(typeof(Block)))
					{
						CalcMovesPotencialForSimpleBlockDestroy(moves, (s) => s.GetBlock(), BlockCost);
					}

					if (FieldAssistant.Instance.HasCachedItems(typeof(Stone)))
					{
						CalcMovesPotencialForStoneDestroy(moves, StoneCost);
					}

					if (FieldAssistant.Instance.HasCachedItems(typeof(Fruitbox)))
					{
						// A fruitbox or bottle slot also satisfies the generic block predicate.
						// When the generic block pass has run too, that slot totals `FruitboxCost`
						// or `BottleCost`. With the default weights the difference is 3 - 3 = 0,
						// which adds nothing.
						CalcMovesPotencialForSimpleBlockDestroy(moves, (s) => s.GetBlock() && s.GetBlock() is Fruitbox, FruitboxCost - BlockCost);
					}

					if (FieldAssistant.Instance.HasCachedItems(typeof(Bottle)))
					{
						CalcMovesPotencialForSimpleBlockDestroy(moves, (s) => s.GetBlock() && s.GetBlock() is Bottle, BottleCost - BlockCost);
					}
					
					if (FieldAssistant.Instance.HasCachedItems(typeof(Shell)))
					{
						CalcMovesPotencialForIceDestroy(moves, IceCost);
					}

					if (FieldAssistant.Instance.HasCachedItems(typeof(Lock)))
					{
						CalcMovesPotencialForLockDestroy(moves, LockCost);
					}

					if (FieldAssistant.Instance.HasCachedItems(typeof(Ground)))
					{
						// The match cells themselves never count (`matchCond` is always false).
						// Only ground chips holding jewels beside the run or in a blast score.
						Predicate<Slot> jewCond = (s) => s.GetChip() != null && s.GetChip().id == (int)CollectItemId.Ground && s.GetChip().GetComponent<Ground>().Jewels > 0;
						CalcMovesPotencialForBlockDestroy(moves, (s) => false, jewCond, jewCond, JewelCost);
					}

					if (FieldAssistant.Instance.HasCachedItems(typeof(Honey)))
					{
						Predicate<Slot> honeyCond = (s) => s.GetHoney() != null;
						CalcMovesPotencialForBlockDestroy(moves, (s) => false, honeyCond, honeyCond, HoneyCost);
					}

					if (FieldAssistant.Instance.HasCachedItems(typeof(Lizard)))
					{
						CalcMovesPotencialForLizardFalling(moves, LizardFallCost);
					}

					// The list is non-empty in this branch, which `FindBestMove` relies on.
					var bestMove = FindBestMove(moves);



					// A powerup move with id -1 whose source and target are the same cell is the
					// in-place bomb tap from `FindBombMoves`. It is performed by activating the
					// chip directly and bumping `EventCount`. Every other move, including bomb and
					// rainbow swaps, is performed as a swap of the two slots' chips.
					if (bestMove.powerup && bestMove.solution.id == -1 && bestMove.fromX == bestMove.toX && bestMove.fromY == bestMove.toY)
					{
						SessionAssistant.Instance.EventCount++;
						FieldAssistant.Instance.GetSlot(bestMove.fromX, bestMove.fromY).GetChip().ActivatePowerup();
					}
					else
					{
						var fromSlot = FieldAssistant.Instance.GetSlot(bestMove.fromX, bestMove.fromY);
						var toSlot = FieldAssistant.Instance.GetSlot(bestMove.toX, bestMove.toY);

						AnimationAssistant.Instance.SwapTwoItem(fromSlot.GetChip(), 
							toSlot.GetChip(),Side.Null);
					}

					// The bot waits until the session has reported it can wait for MovesDelay
					// without a break, so the cascade from the last move finishes before the board
					// is scanned or completion is checked.
					yield return StartCoroutine(Utils.WaitFor(()=> SessionAssistant.Instance.CanIWait(), MovesDelay));

					// Checked only after the settle wait, so cascades from the last move count
					// toward completion.
					if (SessionAssistant.logic.IsComplete)
					{
						if (LevelStat.HasInstance)
						{
							var data = new LevelStat.LevelProgress();
							data.movesLimit = currMovesLimit;
							// Moves spent is the budget minus what the session has left: a budget
							// of 30 with 12 left records 18.
							data.moves = currMovesLimit - SessionAssistant.Instance.MovesCount;
							data.collectData = new LevelStat.CollectProgress[collectLogic.Collecting.Length];
							for (var i = 0; i < collectLogic.Collecting.Length; i++)
							{
								data.collectData[i] = new LevelStat.CollectProgress
								{
									id = collectLogic.Collecting[i].id,
									need = collectLogic.Collecting[i].need,
									collected = collectLogic.Collecting[i].collected
								};
							}
							LevelStat.Instance.AddDataForLevel(LevelLoadController.Instance.LoadedLevelNum, data);
							// The entry is added first and then saved.
							LevelStat.Instance.SaveCurrent();
						}
						// The session is ended and fully reset before the next run is scheduled.
						SessionAssistant.Instance.EndSession();
						SessionAssistant.Instance.FullReset();
						if (++elapsed <= Loops)
						{
							// `Invoke` looks up the method by its name string, so renaming
							// `Restart` or `NextLevel` would stop the replay chain without a
							// compile error.
							Invoke("Restart", 0.1f);
						}
						else if(AllLevels)
						{
							Invoke("NextLevel", 0.1f);
						}
					}
				}
			}
		}
		/// <summary>
		/// Reloads the same level, asks the camera to show the field after 1 s, and calls `Work`
		/// after 2 s to start a new `WorkRoutine`.
		/// </summary>
		private void Restart()
		{
			LevelLoadController.Instance.LoadCurrLevel();
			FieldCamera.Instance.Invoke("ShowField",1);
			Invoke("Work", 2);
		}
		/// <summary>
		/// Loads the next level number, updates the HUD, and clears `elapsed` so the new level gets
		/// its own `Loops` replays before `Work` restarts the bot.
		/// </summary>
		private void NextLevel()
		{
			LevelLoadController.Instance.LoadLevel(LevelLoadController.Instance.LoadedLevelNum + 1);
			HUDController.Instance.SetLevelNum(LevelLoadController.Instance.LoadedLevelNum);
			this.elapsed = 0;
			Invoke("Work",2);
		}

		/// <summary>
		/// Entry point. It caches the session logic before starting the coroutine, because
		/// `WorkRoutine` reads `collectLogic` from its first pass.
		/// </summary>
		private void Work()
		{
			WorkingInstance = this;
			collectLogic = SessionAssistant.logic;
			
			StartCoroutine(WorkRoutine());
		}

		/// <summary>
		/// Linear scan for the highest `potencial`. The strict comparison keeps the earliest move
		/// on ties, so candidate swaps win ties over bomb and rainbow moves appended after them. An
		/// empty list throws at `moves[0]`.
		/// </summary>
		private SessionAssistant.Move FindBestMove(List<SessionAssistant.Move> moves)
		{
			var bestMove = moves[0];
			foreach (var move in moves)
			{
				if (move.potencial > bestMove.potencial)
				{
					bestMove = move;
				}
			}
			return bestMove;
		}

		/// <summary>
		/// Routes a collect goal to the right scorer: negative ids and jam add nothing, nuts are
		/// scored by adjacency, and every other id is scored by matching it.
		/// </summary>
		private void CalcMovesPotencialForChipsCollect(List<SessionAssistant.Move> moves, int id, int need, int cost = 2)
		{
			// Negative ids and jam are not scored as a collect goal. Nuts are scored by adjacency
			// rather than by the match itself.
			if (id<0 || id == (int)CollectItemId.Jam)
			{
				return;
			}
			if (id == (int)ChipSet.ChipId.ChipIdXmas_Nut)
			{
				CalcMovesPotencialForNutCollect(moves, need, cost);
			}
			else
			{
				CalcMovesPotencialForBerryCollect(moves, id, need, cost);
			}
		}

		/// <summary>
		/// Scores count * cost - count, that is count * (cost - 1), with count capped by the amount
		/// still needed. With need 2, a 3-match and cost 3: min(2, 3) = 2, so 2 * 3 - 2 = 4. Bomb
		/// moves count goal chips in the blast. A powerup move whose id equals the goal uses its
		/// own `count`. Any other move scores only when its match id equals the goal.
		/// </summary>
		private void CalcMovesPotencialForBerryCollect(List<SessionAssistant.Move> moves, int id, int need, int cost = 2)
		{
			var count = 0;
			foreach (var move in moves)
			{
				if (move.powerup)
				{
					if (move.solution.id == -1)	//bomb
					{
						var slots = ((SessionAssistant.BombSolution)move.solution).slots;
						var chipcount = 0;
						foreach (var slot in slots)
						{
							if (slot.GetChip() && slot.GetChip().id == id)
							{
								chipcount++;
							}
						}
						count = Mathf.Min(need, chipcount);
						move.potencial += count*cost - count;
						continue;
					}
					if (move.solution.id == id)
					{
						count = Mathf.Min(need, move.solution.count);
						move.potencial += count*cost - count;
						continue;
					}
				}
				if (move.solution.id == id)
				{
					count = Mathf.Min(need, move.solution.count);
					move.potencial += count*cost - count;
				}
			}
		}

		/// <summary>
		/// Nuts score when they sit next to cleared cells. Candidate nuts are gathered into
		/// `lookChips`, which is cleared per move and deduplicated, so a nut beside several cleared
		/// cells counts once. Scores are capped by need.
		/// </summary>
		private void CalcMovesPotencialForNutCollect(List<SessionAssistant.Move> moves, int need, int cost = 2)
		{
			var lookChips = new List<Chip>();
			var id = (int)ChipSet.ChipId.ChipIdXmas_Nut;
			var count = 0;
			foreach (var move in moves)
			{
				lookChips.Clear();
				if (move.powerup)
				{
					// Powerup moves with an id other than -1 or the nut id, such as rainbow swaps
					// on another colour, count nuts beside every hit slot. Bomb moves (id -1)
					// match neither branch and fall through to the match-based path below, using
					// their solution cell.
					if (move.solution.id != -1 && move.solution.id != id)
					{
						var bombslots = ((SessionAssistant.BombSolution)move.solution).slots;
						foreach (var slot in bombslots)
						{
							AddChipsNear(lookChips, slot.x, slot.y, id);
						}
						count = Mathf.Min(need, lookChips.Count);
						move.potencial += count * cost;
						continue;
					}
					if (move.solution.id == id)
					{
						count = Mathf.Min(need, move.solution.count);
						move.potencial += count*cost - count;
						continue;
					}
				}
				// Includes a nut in the swap cell itself as well as nuts around it. The loops
				// below then add nuts beside each other cell of the horizontal and vertical runs.
				AddChipIn(lookChips, move.solution.x, move.solution.y, id);
				AddChipsNear(lookChips, move.solution.x, move.solution.y, id);
				
				if (move.solution.h)
				{
					for (var i = move.solution.x - move.solution.negH; i <= move.solution.x + move.solution.posH; i++)
					{
						if (i == move.solution.x) continue;
						AddChipsNear(lookChips, i, move.solution.y, id);
					}
				}

				if (move.solution.v)
				{
					for (var j = move.solution.y - move.solution.negV; j <= move.solution.y + move.solution.posV; j++)
					{
						if (j == move.solution.y) continue;
						AddChipsNear(lookChips, move.solution.x, j, id);
					}
				}
				count = Mathf.Min(need, lookChips.Count);
				move.potencial += count * cost;
			}
		}
		/// <summary>
		/// Scores cells cleared beneath juices. A juice at (x, y) counts for a cleared cell in
		/// column x with a smaller y. Only juices in unlocked slots are considered.
		/// </summary>
		private void CalcMovesPotencialForJuiceCollect(List<SessionAssistant.Move> moves, int cost = 1, int chainJuiceCost = 1)
		{
			var juices = FieldAssistant.Instance.allJuices;
			var slots = new List<Slot>();
			foreach (var juice in juices)
			{
				var slot = juice.GetChip().parentSlot.slot;
				if (!slot || FieldAssistant.Instance.IsSlotLocked(slot)) continue;
				slots.Add(slot);
			}
			foreach (var move in moves)
			{
				int left, right;
				var count = 0;
				var countForChainJuice = 0;
				if (move.powerup)
				{
					// For blast moves, each blast slot with any juice further along its column
					// adds one, however many juices that column holds.
					var bombslots = ((SessionAssistant.BombSolution)move.solution).slots;
					for (int s = 0; s < bombslots.Length; s++)
					{
						var bSlot = bombslots[s];
						if (slots.Exists(j => j.x == bSlot.x && j.y > bSlot.y))
						{
							count++;
						}
					}
					move.potencial += count * cost;

					continue;
				}
				foreach (var slot in slots)
				{
					if (move.solution.h)
					{
						left = move.solution.x - move.solution.negH;
						right = move.solution.x + move.solution.posH;
						// A horizontal match cell counts for each juice that has a greater y in
						// its column, excluding the swap column, which the check below covers. If
						// the match row cell in that column is locked, the extra chainJuiceCost is added.
						if (slot.x >= left && slot.x <= right
							&& slot.x != move.solution.x
							&& slot.y > move.solution.y)
						{
							count++;
							var fs = FieldAssistant.Instance.GetSlot(slot.x, move.solution.y);
							if (fs && FieldAssistant.Instance.IsSlotLocked(fs))
							{
								countForChainJuice++;
							}
						}
					}
					// A vertical run adds one per run cell, other than the swap cell, below the
					// juice. With the swap cell at (2, 4), negV = posV = 1 and a juice at (2, 6),
					// cells 3 and 5 each count and the swap cell check adds one more, for 3.
					if (move.solution.v && slot.x == move.solution.x)
					{
						for (int j = move.solution.y - move.solution.negV; j <= move.solution.y + move.solution.posV; j++)
						{
							if (j != move.solution.y && slot.y > j)
							{
								count++;
								var fs = FieldAssistant.Instance.GetSlot(slot.x, move.solution.y);
								if (fs && FieldAssistant.Instance.IsSlotLocked(fs))
								{
									countForChainJuice++;
								}
							}
						}
					}
					if (slot.x == move.solution.x && slot.y > move.solution.y)
					{
						count++;
						var fs = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y);
						if (fs && FieldAssistant.Instance.IsSlotLocked(fs))
						{
							countForChainJuice++;
						}
					}
				}

				move.potencial += count * cost + countForChainJuice * chainJuiceCost;
			}
		}

		/// <summary>
		/// Counts locked juice slots hit by blast moves, one per slot. Moves that are not powerups
		/// are left unchanged by this pass.
		/// </summary>
		private void CalcMovesPotencialForUnlockJuices(List<SessionAssistant.Move> moves, int cost = 1)
		{
			var juices = FieldAssistant.Instance.allJuices;
			var slots = new List<Slot>();
			foreach (var juice in juices)
			{
				var slot = juice.GetChip().parentSlot.slot;
				if (!slot || !FieldAssistant.Instance.IsSlotLocked(slot)) continue;
				slots.Add(slot);
			}
			foreach (var move in moves)
			{
				var count = 0;
				if (move.powerup)
				{
					var bombslots = ((SessionAssistant.BombSolution)move.solution).slots;
					foreach (var slot in bombslots)
					{
						if (slots.Contains(slot))
						{
							count++;
						}
					}
					move.potencial += count*cost;
					continue;
				}
			}
		}
		/// <summary>
		/// Same column rule as juices: a lizard further along a column counts for each cleared cell
		/// before it in that column, excluding the swap cell. For blasts, each hit slot adds at
		/// most one.
		/// </summary>
		private void CalcMovesPotencialForLizardFalling(List<SessionAssistant.Move> moves, int cost = 1)
		{
			var lizards = FieldAssistant.Instance.GetCachedItems(typeof (Lizard));
			var slots = new List<Slot>();
			foreach (Lizard lizard in lizards)
			{
				if (lizard.GetChip().parentSlot == null) continue;
				var slot = lizard.GetChip().parentSlot.slot;
				if (!slot) continue;
				slots.Add(slot);
			}
			foreach (var move in moves)
			{
				int left, right;
				var count = 0;
				if (move.powerup)
				{
					var bombslots = ((SessionAssistant.BombSolution)move.solution).slots;
					for (int s = 0; s < bombslots.Length; s++)
					{
						var explSlot = bombslots[s];
						if (slots.Exists(ls => ls.x == explSlot.x && ls.y > explSlot.y))
						{
							count++;
						}
					}
					move.potencial += count * cost;
					continue;
				}
				if (move.solution.h)
				{
					left = move.solution.x - move.solution.negH;
					right = move.solution.x + move.solution.posH;
					for (int i = left; i <= right; i++)
					{
						if (i != move.solution.x && slots.Exists(ls => ls.x == i && ls.y > move.solution.y))
						{
							count++;
						}
					}
				}
				if (move.solution.v)
				{
					for (int j = move.solution.y - move.solution.negV; j <= move.solution.y + move.solution.posV; j++)
					{
						if (j != move.solution.y && slots.Exists(ls => ls.x == move.solution.x && ls.y > j))
						{
							count++;
						}
					}
				}
				move.potencial += count * cost;
			}
		}

		/// <summary>
		/// Counts cleared cells that have jelly and a positive photo value: every blast slot for
		/// powerup moves, otherwise the swap cell plus the other cells of each run.
		/// </summary>
		private void CalcMovesPotencialForPhotoCollect(List<SessionAssistant.Move> moves, int cost = 1)
		{
			foreach (var move in moves)
			{
				var count = 0;
				if (move.powerup)
				{
					var bombslots = ((SessionAssistant.BombSolution)move.solution).slots;
					foreach (var slot in bombslots)
					{
						if (slot.GetJelly() && IsPhotoInSlot(slot.x, slot.y))
						{
							count++;
						}
					}
					move.potencial += count*cost;
					continue;
				}
				var curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y);
				if (curslot && curslot.GetJelly() && IsPhotoInSlot(curslot.x, curslot.y))
				{
					count++;
				}
				if (move.solution.h)
				{
					for (var i = move.solution.x - move.solution.negH; i <= move.solution.x + move.solution.posH; i++)
					{
						if (i==move.solution.x) continue;
						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y);
						if (curslot && curslot.GetJelly() && IsPhotoInSlot(curslot.x, curslot.y))
						{
							count++;
						}
					}
				}
				if (move.solution.v)
				{
					for (var j = move.solution.y - move.solution.negV; j <= move.solution.y + move.solution.posV; j++)
					{
						if (j==move.solution.y) continue;
						curslot = FieldAssistant.Instance.GetSlot(move.solution.x, j);
						if (curslot && curslot.GetJelly() && IsPhotoInSlot(curslot.x, curslot.y))
						{
							count++;
						}
					}
				}
				move.potencial += count*cost;
			}
		}

		/// <summary>
		/// Counts slots matching `cond` around a match: the swap cell, each other run cell with its
		/// two neighbours across the run, and the cell just past each end on both axes. For a
		/// horizontal match at (3, 5) with negH = posH = 1 and no vertical run, it checks (3,5);
		/// (2,4) (2,5) (2,6) (4,4) (4,5) (4,6); the ends (1,5) and (5,5); and (3,4) (3,6) from the
		/// vertical end checks with zero length.
		/// </summary>
		private void CalcMovesPotencialForSimpleBlockDestroy(List<SessionAssistant.Move> moves,
			Predicate<Slot> cond = null, int cost = 1)
		{
			// A null predicate defaults to any slot holding a block.
			if (cond == null)
			{
				cond = (s) => s.GetBlock();
			}

			foreach (var move in moves)
			{
				int left, right;
				var count = 0;
				if (move.powerup)
				{
					var bombslots = ((SessionAssistant.BombSolution)move.solution).slots;
					foreach (var slot in bombslots)
					{
						if (cond(slot))
						{
							count++;
						}
					}
					move.potencial += count * cost;
					continue;
				}
				var curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y);
				if (curslot && cond(curslot))
				{
					count++;
				}
				if (move.solution.h)
				{
					for (var i = move.solution.x - move.solution.negH; i <= move.solution.x + move.solution.posH; i++)
					{
						if (i == move.solution.x) continue;

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y);
						if (curslot && cond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y+1);
						if (curslot && cond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y-1);
						if (curslot && cond(curslot))
						{
							count++;
						}
					}
				}
				// The end checks run whether or not the move has a horizontal or vertical run.
				// With zero extent they fall on the swap cell's own neighbours.
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x - move.solution.negH - 1, move.solution.y);
				if (curslot && cond(curslot))
				{
					count++;
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x + move.solution.posH + 1, move.solution.y);
				if (curslot && cond(curslot))
				{
					count++;
				}

				if (move.solution.v)
				{
					for (var j = move.solution.y - move.solution.negV; j <= move.solution.y + move.solution.posV; j++)
					{
						if (j == move.solution.y) continue;
						curslot = FieldAssistant.Instance.GetSlot(move.solution.x, j);
						if (curslot && cond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(move.solution.x + 1, j);
						if (curslot && cond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(move.solution.x - 1, j);
						if (curslot && cond(curslot))
						{
							count++;
						}
					}
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y - move.solution.negV - 1);
				if (curslot && cond(curslot))
				{
					count++;
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y + move.solution.posV + 1);
				if (curslot && cond(curslot))
				{
					count++;
				}
				move.potencial += count * cost;
			}
		}

		/// <summary>
		/// Same neighbourhood as the simple block pass, but around a match only stones at level 1
		/// count. Blast moves count every stone they hit, whatever its level.
		/// </summary>
		private void CalcMovesPotencialForStoneDestroy(List<SessionAssistant.Move> moves, int cost = 1)
		{
			Predicate<Slot> cond = (s) => s.GetBlock() && s.GetBlock() is Stone && (s.GetBlock() as Stone).level == 1;
			foreach (var move in moves)
			{
				var count = 0;
				if (move.powerup)
				{
					var bombslots = ((SessionAssistant.BombSolution)move.solution).slots;
					foreach (var slot in bombslots)
					{
						if (slot.GetBlock() && slot.GetBlock() is Stone)
						{
							count++;
						}
					}
					move.potencial += count * cost;
					continue;
				}
				var curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y);
				if (curslot && cond(curslot))
				{
					count++;
				}
				if (move.solution.h)
				{
					for (var i = move.solution.x - move.solution.negH; i <= move.solution.x + move.solution.posH; i++)
					{
						if (i == move.solution.x) continue;

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y);
						if (curslot && cond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y + 1);
						if (curslot && cond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y - 1);
						if (curslot && cond(curslot))
						{
							count++;
						}
					}
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x - move.solution.negH - 1, move.solution.y);
				if (curslot && cond(curslot))
				{
					count++;
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x + move.solution.posH + 1, move.solution.y);
				if (curslot && cond(curslot))
				{
					count++;
				}

				if (move.solution.v)
				{
					for (var j = move.solution.y - move.solution.negV; j <= move.solution.y + move.solution.posV; j++)
					{
						if (j == move.solution.y) continue;
						curslot = FieldAssistant.Instance.GetSlot(move.solution.x, j);
						if (curslot && cond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(move.solution.x + 1, j);
						if (curslot && cond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(move.solution.x - 1, j);
						if (curslot && cond(curslot))
						{
							count++;
						}
					}
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y - move.solution.negV - 1);
				if (curslot && cond(curslot))
				{
					count++;
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y + move.solution.posV + 1);
				if (curslot && cond(curslot))
				{
					count++;
				}
				move.potencial += count * cost;
			}
		}
		/// <summary>
		/// Generalised neighbourhood count. `matchCond` tests the swap cell and the run cells,
		/// `nearMatchCond` tests cells beside and past the run, and `explodeCond` tests blast
		/// slots. When `explodeCond` is null, powerup moves are scored by the match geometry
		/// instead.
		/// </summary>
		private void CalcMovesPotencialForBlockDestroy(List<SessionAssistant.Move> moves, 
			Predicate<Slot> matchCond, Predicate<Slot> nearMatchCond, Predicate<Slot> explodeCond = null, int cost = 1)
		{
			foreach (var move in moves)
			{
				var count = 0;
				if (move.powerup)
				{
					if (explodeCond != null)
					{
						var bombslots = ((SessionAssistant.BombSolution)move.solution).slots;
						foreach (var slot in bombslots)
						{
							if (explodeCond(slot))
							{
								count++;
							}
						}
						move.potencial += count * cost;
						continue;
					}
				}
				var curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y);
				if (curslot && matchCond(curslot))
				{
					count++;
				}
				if (move.solution.h)
				{
					for (var i = move.solution.x - move.solution.negH; i <= move.solution.x + move.solution.posH; i++)
					{
						if (i == move.solution.x) continue;

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y);
						if (curslot && matchCond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y + 1);
						if (curslot && nearMatchCond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y - 1);
						if (curslot && nearMatchCond(curslot))
						{
							count++;
						}
					}
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x - move.solution.negH - 1, move.solution.y);
				if (curslot && nearMatchCond(curslot))
				{
					count++;
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x + move.solution.posH + 1, move.solution.y);
				if (curslot && nearMatchCond(curslot))
				{
					count++;
				}

				if (move.solution.v)
				{
					for (var j = move.solution.y - move.solution.negV; j <= move.solution.y + move.solution.posV; j++)
					{
						if (j == move.solution.y) continue;

						curslot = FieldAssistant.Instance.GetSlot(move.solution.x, j);
						if (curslot && matchCond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(move.solution.x + 1, j);
						if (curslot && nearMatchCond(curslot))
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(move.solution.x - 1, j);
						if (curslot && nearMatchCond(curslot))
						{
							count++;
						}
					}
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y - move.solution.negV - 1);
				if (curslot && nearMatchCond(curslot))
				{
					count++;
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y + move.solution.posV + 1);
				if (curslot && nearMatchCond(curslot))
				{
					count++;
				}
				move.potencial += count * cost;
			}
		}
		/// <summary>
		/// Same neighbourhood as the simple block pass, counting slots whose chip has a shell:
		/// blast slots for powerup moves, and otherwise the swap cell, run cells, their side cells
		/// and the run ends.
		/// </summary>
		private void CalcMovesPotencialForIceDestroy(List<SessionAssistant.Move> moves, int cost = 1)
		{
			foreach (var move in moves)
			{
				var count = 0;
				if (move.powerup)
				{
					var bombslots = ((SessionAssistant.BombSolution)move.solution).slots;
					foreach (var slot in bombslots)
					{
						if (slot.GetChip() && slot.GetChip().shell!=null)
						{
							count++;
						}
					}
					move.potencial += count * cost;
					continue;
				}
				var curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y);
				if (curslot && curslot.GetChip() && curslot.GetChip().shell != null)
				{
					count++;
				}

				if (move.solution.h)
				{
					for (var i = move.solution.x - move.solution.negH; i <= move.solution.x + move.solution.posH; i++)
					{
						if (i == move.solution.x) continue;

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y);
						if (curslot && curslot.GetChip() && curslot.GetChip().shell != null)
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y + 1);
						if (curslot && curslot.GetChip() && curslot.GetChip().shell != null)
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y - 1);
						if (curslot && curslot.GetChip() && curslot.GetChip().shell != null)
						{
							count++;
						}
					}
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x - move.solution.negH - 1, move.solution.y);
				if (curslot && curslot.GetChip() && curslot.GetChip().shell != null)
				{
					count++;
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x + move.solution.posH + 1, move.solution.y);
				if (curslot && curslot.GetChip() && curslot.GetChip().shell != null)
				{
					count++;
				}

				if (move.solution.v)
				{
					for (var j = move.solution.y - move.solution.negV; j <= move.solution.y + move.solution.posV; j++)
					{
						if (j == move.solution.y) continue;

						curslot = FieldAssistant.Instance.GetSlot(move.solution.x, j);
						if (curslot && curslot.GetChip() && curslot.GetChip().shell != null)
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(move.solution.x + 1, j);
						if (curslot && curslot.GetChip() && curslot.GetChip().shell != null)
						{
							count++;
						}

						curslot = FieldAssistant.Instance.GetSlot(move.solution.x - 1, j);
						if (curslot && curslot.GetChip() && curslot.GetChip().shell != null)
						{
							count++;
						}
					}
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y - move.solution.negV - 1);
				if (curslot && curslot.GetChip() && curslot.GetChip().shell != null)
				{
					count++;
				}
				curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y + move.solution.posV + 1);
				if (curslot && curslot.GetChip() && curslot.GetChip().shell != null)
				{
					count++;
				}
				move.potencial += count * cost;
			}
		}
		/// <summary>
		/// Counts locks only on cleared cells: blast slots, or the swap cell and the run cells.
		/// Unlike the other passes, it does not count neighbours.
		/// </summary>
		private void CalcMovesPotencialForLockDestroy(List<SessionAssistant.Move> moves, int cost = 1)
		{
			foreach (var move in moves)
			{
				var count = 0;
				if (move.powerup)
				{
					var bombslots = ((SessionAssistant.BombSolution)move.solution).slots;
					foreach (var slot in bombslots)
					{
						if (slot.GetLock())
						{
							count++;
						}
					}
					move.potencial += count * cost;
					continue;
				}
				var curslot = FieldAssistant.Instance.GetSlot(move.solution.x, move.solution.y);
				if (curslot && curslot.GetLock())
				{
					count++;
				}

				if (move.solution.h)
				{
					for (var i = move.solution.x - move.solution.negH; i <= move.solution.x + move.solution.posH; i++)
					{
						if (i == move.solution.x) continue;

						curslot = FieldAssistant.Instance.GetSlot(i, move.solution.y);
						if (curslot && curslot.GetLock())
						{
							count++;
						}
					}
				}

				if (move.solution.v)
				{
					for (var j = move.solution.y - move.solution.negV; j <= move.solution.y + move.solution.posV; j++)
					{
						if (j == move.solution.y) continue;

						curslot = FieldAssistant.Instance.GetSlot(move.solution.x, j);
						if (curslot && curslot.GetLock())
						{
							count++;
						}
					}
				}

				move.potencial += count * cost;
			}
		}
		
		/// <summary>
		/// Builds two kinds of moves for each bomb not in a locked slot. The first is a tap in
		/// place, with source equal to target. The second is a swap with each straight neighbour
		/// that `CanMakeSwap` allows. Each move's starting score is the number of slots its blast
		/// reaches.
		/// </summary>
		private List<SessionAssistant.Move> FindBombMoves()
		{
			var retVal = new List<SessionAssistant.Move>();
			var bombs = FieldAssistant.Instance.allBombs;
			foreach (var bomb in bombs)
			{
				var bombSlot = bomb.GetChip().parentSlot.slot;
				if (FieldAssistant.Instance.IsSlotLocked(bombSlot)) continue;

				var hitSlots = FieldAssistant.Instance.GetSlotsForMap(bombSlot.x, bombSlot.y, Bomb.explosionMap[bomb.Radius]);
				// Adds the blast area of every other bomb caught in the blast, without duplicates.
				// Slots appended here sit past the current index, so only bombs in the first blast
				// area are expanded.
				for (var i = hitSlots.Count - 1; i >= 0; i--)
				{
					var hitSlot = hitSlots[i];
					if (hitSlot.GetChip() && hitSlot.GetChip().powerup == Chip.PowerupType.Bomb)
					{
						var otherBomb = hitSlot.GetChip().GetComponent<Bomb>();
						var otherHitSlots = FieldAssistant.Instance.GetSlotsForMap(hitSlot.x, hitSlot.y, Bomb.explosionMap[otherBomb.Radius]);
						foreach (var slot in otherHitSlots)
						{
							if (!hitSlots.Contains(slot))
							{
								hitSlots.Add(slot);
							}
						}
					}
				}

				retVal.Add(new SessionAssistant.Move
				{
					powerup = true,
					fromX = bombSlot.x,
					fromY = bombSlot.y,
					toX = bombSlot.x,
					toY = bombSlot.y,
					solution = new SessionAssistant.BombSolution
					{
						id = -1,
						x = bombSlot.x,
						y = bombSlot.y,
						slots = hitSlots.ToArray(),
						count = hitSlots.Count
					},
					potencial = hitSlots.Count
				});
			}

			foreach (var bomb in bombs)
			{
				var bombSlot = bomb.GetChip().parentSlot.slot;
				if (FieldAssistant.Instance.IsSlotLocked(bombSlot)) continue;

				foreach (var side in Utils.straightSides)
				{
					var nearSlot = bombSlot[side];
					if (nearSlot != null &&
						FieldAssistant.Instance.CanMakeSwap(bombSlot.x, bombSlot.y, nearSlot.x, nearSlot.y, true)
					)
					{
						List<Slot> hitSlots = null;
						// Swapping two bombs uses the combined map from `BoostManager`. A
						// single-row map whose first two entries are -1 is taken as the whole
						// board. Otherwise the map is centred on the neighbour, and chained bombs
						// are expanded while skipping the moving bomb's own slot.
						if (nearSlot.GetChip().powerup == Chip.PowerupType.Bomb)
						{
							var map = BoostManager.GetExplosionMapForBomb(bomb, nearSlot.GetChip().GetComponent<Bomb>());
							if (map != null)
							{
								if (map.GetLength(0) == 1 && map[0, 1] == -1 && map[0, 0] == -1)
								{
									hitSlots = FieldAssistant.Instance.allSlots;
								}
								else
								{
									hitSlots = FieldAssistant.Instance.GetSlotsForMap(nearSlot.x, nearSlot.y, map);
									for (var i = hitSlots.Count - 1; i >= 0; i--)
									{
										var hitSlot = hitSlots[i];
										if (hitSlot != bombSlot && hitSlot.GetChip() && hitSlot.GetChip().powerup == Chip.PowerupType.Bomb)
										{
											var otherBomb = hitSlot.GetChip().GetComponent<Bomb>();
											var otherHitSlots = FieldAssistant.Instance.GetSlotsForMap(hitSlot.x, hitSlot.y, Bomb.explosionMap[otherBomb.Radius]);
											foreach (var slot in otherHitSlots)
											{
												if (!hitSlots.Contains(slot))
												{
													hitSlots.Add(slot);
												}
											}
										}
									}
								}
							}
						}

						// When the neighbour is not a bomb, or no combined map exists, the bomb's
						// own map is centred on the neighbour cell, where the bomb lands after the
						// swap.
						if (hitSlots == null)
						{
							hitSlots = FieldAssistant.Instance.GetSlotsForMap(nearSlot.x, nearSlot.y, Bomb.explosionMap[bomb.Radius]);
							for (var i = hitSlots.Count - 1; i >= 0; i--)
							{
								var hitSlot = hitSlots[i];
								if (hitSlot.GetChip() && hitSlot.GetChip().powerup == Chip.PowerupType.Bomb)
								{
									var otherBomb = hitSlot.GetChip().GetComponent<Bomb>();
									var otherHitSlots = FieldAssistant.Instance.GetSlotsForMap(hitSlot.x, hitSlot.y, Bomb.explosionMap[otherBomb.Radius]);
									foreach (var slot in otherHitSlots)
									{
										if (!hitSlots.Contains(slot))
										{
											hitSlots.Add(slot);
										}
									}
								}
							}
						}

						retVal.Add(new SessionAssistant.Move
						{
							powerup = true,
							fromX = bombSlot.x,
							fromY = bombSlot.y,
							toX = nearSlot.x,
							toY = nearSlot.y,
							solution = new SessionAssistant.BombSolution
							{
								id = -1,
								x = nearSlot.x,
								y = nearSlot.y,
								slots = hitSlots.ToArray(),
								count = hitSlots.Count
							},
							potencial = hitSlots.Count
						});
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// For each rainbow in an unlocked slot and each swappable straight neighbour holding a
		/// chip, the blast is every chip sharing the neighbour's id. The solution id is set to that
		/// id, so the goal scoring can match it. Rainbow with rainbow covers all slots and uses id
		/// -1. Juice neighbours are skipped.
		/// </summary>
		private List<SessionAssistant.Move> FindRainbowMoves()
		{
			var rainbows = FieldAssistant.Instance.allRainbows;
			var moves = new List<SessionAssistant.Move>();
			foreach (var rainbow in rainbows)
			{
				if (rainbow.GetChip().parentSlot==null) continue;

				var rainbowSlot = rainbow.GetChip().parentSlot.slot;
				if (FieldAssistant.Instance.IsSlotLocked(rainbowSlot)) continue;

				foreach (var side in Utils.straightSides)
				{
					var nearSlot = rainbowSlot[side];
					if (nearSlot != null && nearSlot.GetChip() &&
						FieldAssistant.Instance.CanMakeSwap(rainbowSlot.x, rainbowSlot.y, nearSlot.x, nearSlot.y, true)
						)
					{
						if (nearSlot.GetChip().chipType == "Juice") continue;
						var hitSlots = new List<Slot>();
						var chipId = nearSlot.GetChip().id;
						if (nearSlot.GetChip().powerup == Chip.PowerupType.Rainbow)
						{
							chipId = -1;
							hitSlots = FieldAssistant.Instance.allSlots;
						}
						else
						{
							var chips = FieldAssistant.Instance.allChips;
							foreach (var chip in chips)
							{
								if (chip.id == chipId && chip.parentSlot!=null)
								{
									hitSlots.Add(chip.parentSlot.slot);
								}
							}
						}
						moves.Add(new SessionAssistant.Move
						{
							powerup = true,
							fromX = rainbowSlot.x,
							fromY = rainbowSlot.y,
							toX = nearSlot.x,
							toY = nearSlot.y,
							solution = new SessionAssistant.BombSolution
							{
								id = chipId,
								x = nearSlot.x,
								y = nearSlot.y,
								slots = hitSlots.ToArray(),
								count = hitSlots.Count
							},
							potencial = hitSlots.Count
						});
					}
				}
			}
			return moves;
		}

		/// <summary>
		/// Reads the field's photo grid directly, so x and y must be within its bounds.
		/// </summary>
		private bool IsPhotoInSlot(int x, int y)
		{
			return FieldAssistant.Instance.field.photo[x, y] > 0;
		}
		/// <summary>
		/// Adds same-id chips from the four straight neighbours of (x, y). The `Contains` check
		/// keeps each chip once across repeated calls for one move.
		/// </summary>
		private void AddChipsNear(List<Chip> toList, int x, int y, int id)
		{
			var left = FieldAssistant.Instance.GetSlot(x-1, y);
			var right = FieldAssistant.Instance.GetSlot(x+1, y);
			var down = FieldAssistant.Instance.GetSlot(x, y-1);
			var up = FieldAssistant.Instance.GetSlot(x, y+1);
			if (left && left.GetChip() && left.GetChip().id == id
				&& !toList.Contains(left.GetChip()))
			{
				toList.Add(left.GetChip());
			}
			if (right && right.GetChip() && right.GetChip().id == id
				&& !toList.Contains(right.GetChip()))
			{
				toList.Add(right.GetChip());
			}
			if (down && down.GetChip() && down.GetChip().id == id
				&& !toList.Contains(down.GetChip()))
			{
				toList.Add(down.GetChip());
			}
			if (up && up.GetChip() && up.GetChip().id == id
				&& !toList.Contains(up.GetChip()))
			{
				toList.Add(up.GetChip());
			}
		}
		/// <summary>
		/// Adds the chip in (x, y) itself when it has the given id and is not already listed.
		/// </summary>
		private void AddChipIn(List<Chip> toList, int x, int y, int id)
		{
			var slot = FieldAssistant.Instance.GetSlot(x, y);
			if (slot && slot.GetChip() && slot.GetChip().id == id 
				&& !toList.Contains(slot.GetChip()))
			{
				toList.Add(slot.GetChip());
			}
		}
	}
}
