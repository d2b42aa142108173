/*
 * Drives a cat chip that stays locked in its cell and, when a match happens next to it, jumps to a
 * cell beside a target chip and hides the matching neighbours. Initialize picks the target from
 * behType. ProcessMatchNear starts ThieveChipsRoutine, which chooses the cell with
 * FindSlotsForNextAction and clears around it with CollectNearChips. Claimed cells are added to
 * the list SessionAssistant returns for the Cat type and skipped when choosing, so cats sharing
 * that list avoid the same cell. A hit stuns the cat for stanMovesCount moves and costs a life;
 * Update lifts the stun as moves change, and UpdateFrame plays the current state's sprites at 30
 * frames per second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Match3Engine
{
	
	public sealed class Cat : ChipBehaviour
	{
		public static bool Pause;
		private const string BEGIN_STATE = "Begin";
		private const string END_STATE = "End";
		private const string IDLE_STATE = "Idle";
		private const string STAN_STATE = "Stan";
		private const string STAN_OFF_STATE = "StanOff";
		private const string THIEVE_STATE = "Thieve";
		
		[Space(5f)]
		public int behType = 1;
		public SpriteRenderer Sr;
		public SpriteCollection AnimSprites;

		[SerializeField] private string _catAnimSprites;
		
		private Sprite[] _frames;
		
		private Chip _chip;
		
		private int _frameNum;
		private int _framesCount;
		private float _timeline;
		private bool _animate;
		private bool _loop;
		/// <summary>
		/// True from a hit until Update sees enough moves pass; while set, nearby matches are
		/// ignored.
		/// </summary>
		private bool _stan;
		/// <summary>
		/// EventCount at spawn or at the last accepted hit; DestroyChipFunction ignores further
		/// hits during that same event.
		/// </summary>
		private int _birth;
		
		/// <summary>
		/// MovesCount when the current stun began.
		/// </summary>
		private int _stanOnMovesCount;

		private string _state = string.Empty;
		private string _nextState = string.Empty;
		
		/// <summary>
		/// -1 means there is no id target; _collectChipType is then used if it is set.
		/// </summary>
		private int _collectId = -1;
		private string _collectChipType;

		private int _lastMovesCount;

		public int livesCount = 1;
		public int stanMovesCount = 1;

		/// <summary>
		/// Non-null while a jump is running, so at most one jump runs at a time.
		/// </summary>
		private Coroutine _thieveCoroutineRef;
		
		private void Awake()
		{
			if (!Sr) {
				Sr = GetComponentInChildren<SpriteRenderer>();
			}
			
			// Loads the sprites from the bundle when none are assigned; this must happen before
			// the ChangeState call below, which reads AnimSprites.
			if (AnimSprites == null) {
				 AnimSprites = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<SpriteCollection>("uibundle", _catAnimSprites, true);
			}
			 
			_chip = GetComponent<Chip>();
			// Locks the chip against swap, match, destroy, replace and gravity so only this script
			// moves or removes it, and sends nearby matches to ProcessMatchNear.
			_chip.friable = true;
			_chip.lockSwap = true;
			_chip.lockMatch = true;
			_chip.lockDestroy = true;
			_chip.lockReplace = true;
			_chip.lockGravity = true;
			_chip.onMatchNear = ProcessMatchNear;
			
			_birth = MonoSingleton<SessionAssistant>.Instance.EventCount;
			
			MonoSingleton<FieldAssistant>.Instance.CacheItem(this);

			ChangeState(IDLE_STATE, string.Empty);
		}
		
		private void OnDestroy()
		{
			if (MonoSingleton<FieldAssistant>.HasInstance) {
				MonoSingleton<FieldAssistant>.Instance.RemoveCachedItem(this);
			}
		}

		private void Update()
		{
			// Acts once per change of MovesCount, while moves remain and the level is running.
			// Moves count down, so with stanMovesCount 1 a stun begun at 10 moves ends when
			// MovesCount reaches 9 (10 - 9 >= 1).
			if (_lastMovesCount != MonoSingleton<SessionAssistant>.Instance.MovesCount && MonoSingleton<SessionAssistant>.Instance.MovesCount > 0 && !SessionAssistant.logic.IsFinished) {
				if (_stan && (_stanOnMovesCount - MonoSingleton<SessionAssistant>.Instance.MovesCount) >= stanMovesCount) {
					_stan = false;
					ChangeState(IDLE_STATE, string.Empty);
				}
				_lastMovesCount = MonoSingleton<SessionAssistant>.Instance.MovesCount;
			}
			
			UpdateFrame();
		}

		public override Chip GetChip() {
			return _chip;
		}
		
		/// <summary>
		/// behType 1..6 maps to chip ids 0..5, 7 to nuts, 8 to jam, and 9 targets Lizard chips by type;
		/// any other value leaves both targets unset, so the creature never jumps.
		/// </summary>
		public void Initialize()
		{
			if (behType <= 6) {
				_collectId = behType - 1;
			} else if (behType == 7) {
				_collectId = (int)ChipSet.ChipId.ChipIdXmas_Nut;
			} else if (behType == 8) {
				_collectId = (int)CollectItemId.Jam;
			} else if (behType == 9) {
				_collectChipType = "Lizard";
			}
		}
		
		/// <summary>
		/// Always records nextState, but restarts the animation only when the state actually
		/// changes. Idle and Stan loop; other states play once and then hand over to nextState
		/// through OnEndFrames.
		/// </summary>
		private void ChangeState(string state, string nextState)
		{
			_nextState = nextState;
			
			if (_state == state) {
				return;
			}

			_state = state;
			_loop = _state == IDLE_STATE || _state == STAN_STATE;
			_frames = AnimSprites.GetSpriteGroup(state).sprites;
			_framesCount = _frames.Length;
			_frameNum = 0;
			_timeline = 0f;
			_animate = true;
		}
		
		private void UpdateFrame()
		{
			if (_animate) {
				// The sprite is reassigned only when the integer frame index changes.
				_timeline += Time.deltaTime * 30f;
				
				if (_frameNum == (int) _timeline) {
					return;
				}
				
				_frameNum = (int) _timeline;
				
				if (_frameNum >= _framesCount) {
					if (_loop) {
						// Wraps while keeping the fraction: with 10 frames, a timeline of 10.4
						// becomes 1.4 and frame 0 is shown this tick.
						_timeline -= _framesCount - 1;
						_frameNum = 0;
					} else {
						// A one-shot state holds its last frame. If OnEndFrames switches state,
						// the line below shows frame 0 of the new state.
						_frameNum = _framesCount - 1;	
						_animate = false;
						OnEndFrames();
					}
				}
				
				Sr.sprite = _frames[_frameNum];
			}
		}

		private void OnEndFrames()
		{
			if (_nextState != string.Empty) {
				ChangeState(_nextState, string.Empty);
			}
		}

		/// <summary>
		/// Always reports the match as handled. It does nothing while the cat is stunned or while a
		/// jump is already running.
		/// </summary>
		private bool ProcessMatchNear(int nearId)
		{
			if (_stan) {
				return true;
			}
			

			if (_thieveCoroutineRef != null) {
				return true;
			}
			
			_thieveCoroutineRef = StartCoroutine(ThieveChipsRoutine());

			return true;
		}
		
		private IEnumerator ThieveChipsRoutine()
		{
			// Waits until the session has allowed a new action for 0.2 seconds.
			yield return StartCoroutine(Utils.WaitFor(() => MonoSingleton<SessionAssistant>.Instance.CanIWait(), 0.2f));

			// No jump happens once the moves are used up.
			if (MonoSingleton<SessionAssistant>.Instance.MovesCount <= 0) {
				_thieveCoroutineRef = null;
				yield break;
			}

			var globalSelSlots = MonoSingleton<SessionAssistant>.Instance.GetSelectedSlots(typeof(Cat));
			
			var slot = FindSlotsForNextAction(globalSelSlots);
			if (slot == null) {
				_thieveCoroutineRef = null;
				yield break;
			}
			
			// Claims the cell before any waiting, so a cat choosing in the meantime skips it;
			// every later exit releases the claim.
			globalSelSlots.Add(slot);
			
			// These counters are lowered on each exit path below, which keeps the session busy for
			// the length of the jump.
			MonoSingleton<SessionAssistant>.Instance.Animate(1);
			MonoSingleton<SessionAssistant>.Instance.Matching(1);
			
			_chip.PlayAnimation("FadeOut", false);
			yield return new WaitWhile(() => _chip.AnimationIsPlaying);
			
			// The target is checked again after the fade-out, since its chip may have changed. If
			// that chip is now replace-locked, the cat fades back in where it was and the claim is
			// released.
			if (slot.GetChip() && slot.GetChip().lockReplace) {
				_chip.PlayAnimation("FadeIn", false);
				MonoSingleton<SessionAssistant>.Instance.Animate(-1);
				MonoSingleton<SessionAssistant>.Instance.Matching(-1);
				globalSelSlots.Remove(slot);
				_thieveCoroutineRef = null;
				yield break;
			}
			
			// Opens the old cell to gravity and takes gravity off the new one, hiding any chip
			// there, before moving the cat.
			var oldSlot = _chip.parentSlot.slot;
			oldSlot.gravity = true;
			_chip.ParentRemove();
			
			if (slot.GetChip()) {
				slot.GetChip().HideChip();
			}
			
			slot.gravity = false;
			slot.SetChip(_chip);
			transform.position = slot.transform.position;
			SlotGravity.Reshading();
			
			_chip.PlayAnimation("FadeIn", false);
			yield return new WaitWhile(() => _chip.AnimationIsPlaying);
			
			ChangeState(THIEVE_STATE, IDLE_STATE);
			// Waits until the one-shot Thieve animation hands over to Idle, or until a hit
			// switches the state to Stan.
			yield return new WaitWhile(() => _state == THIEVE_STATE);
			
			CollectNearChips(slot);

			MonoSingleton<SessionAssistant>.Instance.Animate(-1);
			MonoSingleton<SessionAssistant>.Instance.Matching(-1);
			globalSelSlots.Remove(slot);
			_thieveCoroutineRef = null;
		}
		
		/// <summary>
		/// A cell qualifies when it is not locked, is empty or holds a non-target chip that is not
		/// replace-locked, has at least one unlocked target chip next to it, and is not already
		/// claimed. Returns null when nothing qualifies or no target is set.
		/// </summary>
		private Slot FindSlotsForNextAction(List<Slot> exceptList)
		{
			var result = new List<Slot>();
			
			if (_collectId != -1) {
				foreach (var candidate in MonoSingleton<FieldAssistant>.Instance.allSlots) {
					if (MonoSingleton<FieldAssistant>.Instance.IsSlotLocked(candidate, true)) {
						continue;
					}

					if (candidate.GetChip()) {
						if (candidate.GetChip().id == _collectId || candidate.GetChip().lockReplace) {
							continue;
						}
					}
					
					var nearTarget = MonoSingleton<FieldAssistant>.Instance.GetSlotAround(candidate, x =>
						x.GetChip() && x.GetChip().id == _collectId && !MonoSingleton<FieldAssistant>.Instance.IsSlotLocked(x)
					);
					
					if (nearTarget != null && !exceptList.Contains(candidate)) {
						result.Add(candidate);
						// Stops at the first suitable cell not claimed by another cat, in allSlots
						// order, so the random pick below chooses from at most one cell.
						break;
					}
				}
			} else if (!string.IsNullOrEmpty(_collectChipType)) {
				foreach (var candidate in MonoSingleton<FieldAssistant>.Instance.allSlots) {
					if (MonoSingleton<FieldAssistant>.Instance.IsSlotLocked(candidate, true)) {
						continue;
					}
					
					if (candidate.GetChip()) {
						if (candidate.GetChip().chipType == _collectChipType || candidate.GetChip().lockReplace) {
							continue;
						}
					}

					var nearTarget = MonoSingleton<FieldAssistant>.Instance.GetSlotAround(candidate, x =>
						x.GetChip() && x.GetChip().chipType == _collectChipType && !MonoSingleton<FieldAssistant>.Instance.IsSlotLocked(x)
					);
					
					if (nearTarget != null && !exceptList.Contains(candidate)) {
						result.Add(candidate);
						break;
					}
				}
			}
			
			return result.Count == 0 ? null : result[UnityEngine.Random.Range(0, result.Count)];
		}
		
		/// <summary>
		/// Hides every unlocked neighbour of the landing cell that matches the target id, or the
		/// chip type when no id is set.
		/// </summary>
		private void CollectNearChips(Slot slot)
		{
			if (_collectId != -1) {
				MonoSingleton<FieldAssistant>.Instance.ApplySlotsAround(slot, delegate(Slot x) {	
						if (x.GetChip() != null && x.GetChip().id == _collectId && !MonoSingleton<FieldAssistant>.Instance.IsSlotLocked(x)) {
							x.GetChip().HideChip();
						}
					}
				);
			} else if (!string.IsNullOrEmpty(_collectChipType)) {
				MonoSingleton<FieldAssistant>.Instance.ApplySlotsAround(slot, delegate(Slot x) {	
						if (x.GetChip() != null && x.GetChip().chipType == _collectChipType && !MonoSingleton<FieldAssistant>.Instance.IsSlotLocked(x)) {
							x.GetChip().HideChip();
						}
					}
				);
			}
		}
		
		/// <summary>
		/// Clears the destroy flags first, so a hit stuns the cat instead of removing it. Only one
		/// hit per session event counts, and none counts at zero lives. With livesCount 2, the
		/// first hit stuns and leaves 1 life; a hit in a later event leaves 0, and the cat fades
		/// out and is destroyed.
		/// </summary>
		private IEnumerator DestroyChipFunction()
		{
			_chip.destroing = false;
			_chip.collapseToPowerup = false;
			
			if (_birth == MonoSingleton<SessionAssistant>.Instance.EventCount || livesCount <= 0) {
				yield break;
			}
			_birth = MonoSingleton<SessionAssistant>.Instance.EventCount;
			
			ChangeState(STAN_STATE, string.Empty);
			MonoSingleton<AudioAssistant>.Instance.Shot("ChipCrush");
			
			_stan = true;
			// Restarts the stun count from the current moves, also when the cat is already
			// stunned.
			_stanOnMovesCount = MonoSingleton<SessionAssistant>.Instance.MovesCount;
			
			livesCount--;
			if (livesCount == 0) {
				_chip.destroing = true;
				_chip.parentSlot.slot.gravity = true;
				_chip.ParentRemove();
				SlotGravity.Reshading();
				_chip.PlayAnimation("FadeOut", false);
				yield return new WaitWhile(() => _chip.AnimationIsPlaying);
				Destroy(gameObject);
			}
		}
	}
}
