/*
 * Runs the swap booster while the component is enabled. Enabling subscribes to slot press start
 * and end events and starts SwapRoutine. That routine turns on forced swapping, waits for the
 * session to record a move, then turns forcing off, increments the move count, consumes and
 * deselects the booster and refreshes the HUD. Meanwhile the press handlers select a swappable
 * slot and overlay a UI mask shaped by which neighbours can swap with it. SoftReset clears the
 * mask, selection, routine handle and select toggle, and runs on disable and after the swap.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
	public class BoosterSwap : MonoBehaviour
	{
		[SerializeField] public bool needMask = true;

		private const int
			LEFT_SIDE = 0,
			RIGHT_SIDE = 1,
			TOP_SIDE = 2,
			BOTTOM_SIDE = 3;

		public Action<Slot> OnSelectSlot;
		public bool SelectMode, LockIfSelected;
		private Slot _selectedSlot;

		private UIImageMaskController _currentMask;
		private Coroutine _currSwapRoutine;
		private bool _selector;

		public Slot SelectedSlot
		{
			get => _selectedSlot;
			// OnSelectSlot fires only when the value changes, so clearing an already empty
			// selection raises no event.
			private set
			{
				if (_selectedSlot != value)
				{
					_selectedSlot = value;
					OnSelectSlot?.Invoke(_selectedSlot);
				}
			}
		}

		private void SoftReset()
		{
			if (_currentMask)
				Destroy(_currentMask.gameObject);

			SelectedSlot = null;
			if (_currSwapRoutine != null)
			{
				StopCoroutine(_currSwapRoutine);
				_currSwapRoutine = null;
			}
			_selector = false;
		}

		private void OnEnable()
		{
			MonoSingleton<ControlAssistant>.Instance.OnPressStartSlot += OnPressStartSlotHandler;
			MonoSingleton<ControlAssistant>.Instance.OnPressEndSlot += OnPressEndSlotHandler;
			_currSwapRoutine = StartCoroutine(SwapRoutine());
		}

		private void OnDisable()
		{
			MonoSingleton<ControlAssistant>.Instance.OnPressStartSlot -= OnPressStartSlotHandler;
			MonoSingleton<ControlAssistant>.Instance.OnPressEndSlot -= OnPressEndSlotHandler;
			// forceSwap is reset only when the animation singleton exists.
			if (MonoSingleton<AnimationAssistant>.HasInstance)
			{
				MonoSingleton<AnimationAssistant>.Instance.forceSwap = false;
			}
			SoftReset();
			StopAllCoroutines();
		}

		private void OnPressStartSlotHandler(Slot slot)
		{
			if (!enabled) return;
			if (SelectedSlot != null) return;
			if (!CheckSlotForSwap(slot)) return;

			if (_currentMask)
				Destroy(_currentMask.gameObject);

			int maskId = GetMaskId(slot, out var sides);
			// A slot with no swappable neighbour gets mask id 0 and is not selected.
			if (maskId == 0) return;
			SelectedSlot = slot;

			if (needMask)
			{
				var maskPrefab = ResourceManager.GetResource<GameObject>("UI/Match3/SwapMask/SwapMask" + maskId);
				// The mask is placed in the UI, so the slot's world position is converted to
				// screen coordinates.
				Vector3 slotPosition = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(slot.transform.position);
				_currentMask = CreateMask(maskPrefab, slotPosition, .5f, 1, GetScale() * 1.2f, GetScale(), .4f);

				SetupMask(_currentMask, maskId, sides);
			}
		}

        public virtual float GetScale()
		{
			// Measures how many screen pixels one slot offset spans diagonally and divides by 135,
			// so a 270 pixel distance gives a scale of 2.
			Vector3 first = FieldCamera.WorldToScreenPoint(Vector3.one * MonoSingleton<FieldAssistant>.Instance.slotOffset);
			Vector3 second = FieldCamera.WorldToScreenPoint(Vector3.zero);
			var resolutionScale = Vector3.Distance(first, second);
			return resolutionScale / 135f;
		}

		private void OnPressEndSlotHandler(Slot slot)
		{
			if (!enabled) return;

			if (SelectedSlot == null || SelectedSlot != slot) return;

			if (SelectMode)
			{
				// In select mode the first release on the selected slot keeps the selection and a
				// second release clears it. With LockIfSelected, releases after the first are
				// ignored, so the selection stays until SoftReset.
				if (LockIfSelected && _selector) return;

				_selector = !_selector;
				if (_selector) return;
			}

			SelectedSlot = null;

			if (_currentMask)
				Destroy(_currentMask.gameObject);
		}

		private bool CheckSlotForSwap(Slot slot)
		{
			// A slot can swap when it exists, the field does not lock it, and it is empty or its
			// chip lacks lockSwap.
			return slot != null && !MonoSingleton<FieldAssistant>.Instance.IsSlotLocked(slot) && (!slot.GetChip() || !slot.GetChip().lockSwap);
		}

		/// <summary>
		/// Returns mask ID and 4 flags:
		/// 0 - Left free
		/// 1 - Right free
		/// 2 - Top free
		/// 3 - Bottom free
		/// </summary>
		private int GetMaskId(Slot slot, out bool[] sides)
		{
			int res = 0;
			sides = new bool[4];
			bool left, right, top, bot;
			sides[LEFT_SIDE] = left = CheckSlotForSwap(slot.leftSlot);
			sides[RIGHT_SIDE] = right = CheckSlotForSwap(slot.rightSlot);
			sides[TOP_SIDE] = top = CheckSlotForSwap(slot.topSlot);
			sides[BOTTOM_SIDE] = bot = CheckSlotForSwap(slot.bottomSlot);

			if (left) res++;
			if (right) res++;
			if (top) res++;
			if (bot) res++;

			// Two adjacent free sides become mask 5, while two opposite sides stay mask 2. For
			// example, left and top give 5, and left and right give 2.
			if (res == 2)
			{
				// Corner
				if (left && top || top && right || bot && right || bot && left)
				{
					res = 5;
				}
			}

			return res;
		}

		private void SetupMask(UIImageMaskController mask, int maskId, bool[] sides)
		{
			// The cases that set no flags use the prefab as it is: top for mask 1, top and bottom
			// for mask 2, right missing for mask 3, and left with top for mask 5.
			if (maskId == 1)
			{
				// LEFT
				if (sides[LEFT_SIDE])
				{
					mask.flipXY = true;
					mask.mirrorY = true;
				}
				// RIGHT
				else if (sides[RIGHT_SIDE])
				{
					mask.flipXY = true;
				}
				// BOT
				else if (sides[BOTTOM_SIDE])
				{
					mask.mirrorY = true;
				}
			}

			if (maskId == 2)
			{
				// LEFT
				if (sides[LEFT_SIDE])
				{
					mask.flipXY = true;
				}
			}

			if (maskId == 3)
			{
				if (!sides[LEFT_SIDE])
				{
					// RIGHT
					mask.mirrorX = true;
				}
				else if (!sides[TOP_SIDE])
				{
					// TOP
					mask.flipXY = true;
				}
				else if (!sides[BOTTOM_SIDE])
				{
					// BOT
					mask.flipXY = true;
					mask.mirrorX = true;
				}
			}

			if (maskId == 5)
			{
				if (sides[RIGHT_SIDE] && sides[TOP_SIDE])
				{
					mask.mirrorX = true;
				}
				else if (sides[RIGHT_SIDE] && sides[BOTTOM_SIDE])
				{
					mask.mirrorX = true;
					mask.mirrorY = true;
				}
				else if (sides[LEFT_SIDE] && sides[BOTTOM_SIDE])
				{
					mask.mirrorY = true;
				}
			}

			mask.ApplyParams();
		}

		private UIImageMaskController CreateMask(GameObject prefab, Vector2 pos, float fromOpacity, float toOpacity,
			float fromScale, float toScale, float duration = 1f)
		{
			UIImageMaskController mask = Instantiate(prefab).GetComponent<UIImageMaskController>();
			mask.transform.SetParent(UIMainController.Instance.GetWindow("Match3Window").ContainerForPopups, false);
			mask.position = pos;
			mask.scale = Vector2.one * fromScale;
			mask.opacity = fromOpacity;

			// A tween is created only when its start and end differ, and each step calls
			// ApplyParams so the mask shows the new value.
			if (fromOpacity != toOpacity)
				DOTween.To(() => mask.opacity, x =>
				{
					mask.opacity = x;
					mask.ApplyParams();
				}, toOpacity, duration);

			if (fromScale != toScale)
				DOTween.To(() => mask.scale.x, x =>
				{
					mask.scale.x = mask.scale.y = x;
					mask.ApplyParams();
				}, toScale, duration);

			return mask;
		}

		private IEnumerator SwapRoutine()
		{
			yield return StartCoroutine(Utils.WaitFor(MonoSingleton<SessionAssistant>.Instance.CanIWait, 0.1f));

			var currentEventCount = MonoSingleton<SessionAssistant>.Instance.EventCount;
			var currentMovesCount = MonoSingleton<SessionAssistant>.Instance.MovesCount;

			MonoSingleton<AnimationAssistant>.Instance.forceSwap = true;
			// The loop exits only after both the event count and the move count differ from their
			// values when forcing began.
			while(currentEventCount == MonoSingleton<SessionAssistant>.Instance.EventCount
				  || currentMovesCount == MonoSingleton<SessionAssistant>.Instance.MovesCount)
				yield return 0;

			MonoSingleton<AnimationAssistant>.Instance.forceSwap = false;
			MonoSingleton<SessionAssistant>.Instance.MovesCount += 1;
			SoftReset();

			if (MonoSingleton<GameController>.Instance.UseBooster(BoosterType.Swap))
				SessionAssistant.logic.AnalyticsCollector.OnUseBooster(BoosterType.Swap);

			MonoSingleton<GameController>.Instance.DeselectBooster(BoosterType.Swap);

			if (!SessionAssistant.logic.IsFirstMoveMaked)
				SessionAssistant.logic.ProcessFirstMove();

			MonoSingleton<HUDController>.Instance.RefreshBoosterButtons();
		}
	}
}
