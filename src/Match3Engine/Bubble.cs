/*
 * Drives a bubble chip that swallows the chip under it and climbs one slot per player move. Init
 * either pops the bubble at once, or eats the target's content and starts MainRoutine. MainRoutine
 * waits for MovesCount to change and then calls MoveBubble toward topSlot. A bubble holding
 * content swaps places with the chip above, while an empty one moves into that slot and swallows
 * its chip. The _movingUp flag keeps only one move in flight, and Animate(1)/Animate(-1) plus
 * EventCount++ bracket each move. Popping goes through DestroyChipFunction, which either hands the
 * bubble to a collect goal or respawns the swallowed content.
 */
using System.Collections;
using DG.Tweening;
using Match3Engine.UI.EventQueueController;
using UnityEngine;

namespace Match3Engine
{
	public class Bubble : ChipBehaviour
	{
		/// <summary>
		/// Seconds a one-slot move takes; the move loops lerp position by elapsed time divided by
		/// this.
		/// </summary>
		public float swapDuration;
		public SpriteRenderer insiderImage;
		/// <summary>
		/// True while nothing is inside; a full bubble swaps with the chip above instead of eating
		/// it.
		/// </summary>
		public bool insiderEmpty;

		/// <summary>
		/// Set while a move coroutine runs, so MoveBubble ignores calls until that coroutine
		/// finishes; every exit path of the coroutines clears it.
		/// </summary>
		bool _movingUp;
		Chip _chip;
        /// <summary>
        /// MovesCount seen at the last climb; the bubble climbs only when the live count differs,
        /// so it climbs once per player move.
        /// </summary>
        int _lastMovesCount;

		/// <summary>
		/// Clears every lock on the bubble's own chip; EatSlotContent later copies the eaten chip's
		/// locks over these.
		/// </summary>
		public void Init(Slot targetSlot, bool destroy = false)
		{
			GetChip().lockDestroy = false;
			GetChip().lockSwap = false;
			GetChip().lockMatch = false;
			GetChip().lockReplace = false;
			GetChip().lockGravity = false;
		    
            insiderEmpty = true;
		    _movingUp = false;
		    _lastMovesCount = SessionAssistant.Instance.MovesCount;

            // Stays fully transparent until a chip is eaten, when EatSlotContent sets the sprite
            // and makes it opaque.
            insiderImage.color = new Color(0f, 0f, 0f, 0f);
			// A bubble cannot land on an empty slot or another bubble, or be spawned to be
			// destroyed; in each case it pops at once.
			if(destroy || !targetSlot.GetChip() ||
                targetSlot.GetChip().chipType == "Bubble")
			{
				ClearChipFunction();
			}
			else
			{
				EatSlotContent(targetSlot);
				StartCoroutine(MainRoutine());
			}
		}

	    void Update()
	    {
	        if (Input.GetKeyDown(KeyCode.F))
                Debug.LogError(SessionAssistant.logic.GetMiniLogic<JuiceMiniLogic>().GetBornCount());
	    }

        /// <summary>
        /// Checks once per frame until the chip starts being destroyed. A climb needs a slot above,
        /// at least one move made, an unfinished level and a move count that has changed since the
        /// last climb.
        /// </summary>
        IEnumerator MainRoutine()
        {
            while (!GetChip().destroing)
            {
                Slot topSlot = GetChip().parentSlot.slot.topSlot;
                if (topSlot && 0 < SessionAssistant.Instance.MovesCount && !SessionAssistant.logic.IsFinished
                    && _lastMovesCount != SessionAssistant.Instance.MovesCount)
                {
                    // A bubble holding juice that sits over a collector pops, releasing the
                    // juice there.
                    if (insiderEmpty == false && GetChip().id == (int)CollectItemId.Jam && GetChip().parentSlot &&
                        GetChip().lockGravity == false && GetChip().swappingAnim == false && 
                        GetChip().parentSlot.slot && _chip.parentSlot.slot.GetCollector())
                    {
                        ClearChipFunction();
                    }

                    // Runs Utils.WaitFor with the session's CanIWait and 0.3, and the climb
                    // happens only after that coroutine ends.
                    yield return StartCoroutine(
                        Utils.WaitFor(SessionAssistant.Instance.CanIWait, 0.3f));

                    // The count is recorded after the wait, so moves made during the wait do not
                    // trigger an extra climb.
                    _lastMovesCount = SessionAssistant.Instance.MovesCount;

                    // The chip may have been popped during the wait, so it is checked again before
                    // moving.
                    if (GetChip() && GetChip().destroing == false && 
                        GetChip().parentSlot)
                        MoveBubble(GetChip().parentSlot.slot.topSlot);
                }
                yield return new WaitForEndOfFrame();
            }
        }

		/// <summary>
		/// Does nothing while a move is in flight or the chip is busy. A slot above with no shelled
		/// chip and no block starts a move: a swap if the bubble is full, an eat if it is empty. A
		/// shelled chip, a block or no slot above pops the bubble. If CanMove or CanEat rejects the
		/// target, _movingUp is cleared and the bubble waits for the next move.
		/// </summary>
		public void MoveBubble(Slot targetSlot)
		{
			if(_movingUp || GetChip().destroing ||
				GetChip().move || GetChip().swapping || GetChip().matching)
				return;
			
			if(targetSlot)
			{
				// By operator precedence this reads as (a chip without a shell, or no chip) and no
				// block.
				if((targetSlot.GetChip() && !targetSlot.GetChip().shell || 
                    targetSlot.GetChip() == null) &&
                    targetSlot.GetBlock() == null)
				{
					_movingUp = true;
					if(!insiderEmpty)
					{
						if(CanMove(targetSlot))
							StartCoroutine(SwapTwoItems(this, targetSlot.GetChip()));
						else _movingUp = false;
					}
					else
					{
						if(CanEat(targetSlot))
							StartCoroutine(SwapOneItem(this, targetSlot, true));
						else _movingUp = false;
					}
				}
				else
				{
					ClearChipFunction();
				}
			}
			else
			{
                ClearChipFunction();
			}
		}

	    /// <summary>
	    /// Swaps the bubble's chip with c by lerping the two in opposite directions over
	    /// swapDuration. Either side may be destroyed midway, and the loop stops early if both are.
	    /// Both slots hold waitChip for the duration, and only surviving chips are assigned to the
	    /// other slot.
	    /// </summary>
	    private IEnumerator SwapTwoItems(Bubble b, Chip c)
	    {
	        Chip chip = b.GetChip();

            // Every early exit clears _movingUp; otherwise MoveBubble would refuse every later
            // move.
            if (!b || !c) { _movingUp = false; yield break; }
            if (chip.parentSlot.slot.locked || c.parentSlot.slot.locked) { _movingUp = false; yield break; }

	        // Paired with an Animate(-1) on each later exit, including the failed-slot exit just
	        // below.
	        SessionAssistant.Instance.Animate(1);
	        SlotForChip slotA = chip.parentSlot;
	        SlotForChip slotB = c.parentSlot;

	        if (!slotA || !slotB)
	        {
	            _movingUp = false;
	            SessionAssistant.Instance.Animate(-1);
	            yield break;
	        }
	        Vector3 posA = slotA.transform.position;
	        Vector3 posB = slotB.transform.position;
            slotA.slot.waitChip = true;
            slotB.slot.waitChip = true;
	        float progress = 0f;
	        while (progress < swapDuration)
	        {
	            if (b != null && chip.destroing == false)
	                b.transform.position = Vector3.Lerp(posA, posB, progress/swapDuration);
	            if (c != null && c.destroing == false)
	                c.transform.position = Vector3.Lerp(posB, posA, progress/swapDuration);
	            if ((b == null || chip.destroing) && (c == null || c.destroing)) break;
	            progress += Time.deltaTime;
	            yield return 0;
	        }

            if (b != null && chip.destroing == false)
            {
                b.transform.position = posB;
                chip.movementID = SessionAssistant.Instance.GetMovementID();
            }
            if (c != null && c.destroing == false)
            {
                c.transform.position = posA;
                c.movementID = SessionAssistant.Instance.GetMovementID();
            }
            slotA.slot.waitChip = false;
            slotB.slot.waitChip = false;

            if(chip.destroing == false) slotB.SetChip(chip);
            if (c.destroing == false) slotA.SetChip(c);

	        _movingUp = false;
	        SessionAssistant.Instance.Animate(-1);
	        // Starting a new event lets blocks stamped in the previous event be crushed again.
	        SessionAssistant.Instance.EventCount++;
	    }

        /// <summary>
        /// Moves the bubble alone into sb and stops lerping if the bubble is destroyed. With
        /// hideChip set and a chip already in sb, the bubble swallows that chip through
        /// EatSlotContent instead of simply taking the slot.
        /// </summary>
        private IEnumerator SwapOneItem(Bubble b, Slot sb, bool hideChip = false)
        {
            Chip chip = b.GetChip();

            if (!chip || !sb) { _movingUp = false; yield break; }
            // Both the source slot's locked flag and FieldAssistant's lock test on the target
            // block the move.
            if (chip.parentSlot.slot.locked || FieldAssistant.Instance.IsSlotLocked(sb)) 
            {
                _movingUp = false;
                yield break;
            }

            sb.waitChip = true;
            SessionAssistant.Instance.Animate(1);
            SlotForChip slotA = chip.parentSlot;
            SlotForChip slotB = sb.GetComponent<SlotForChip>();
            Vector3 posA = slotA.transform.position;
            Vector3 posB = sb.transform.position;
            float progress = 0f;
            while (progress < swapDuration)
            {
                if (b == null || chip.destroing) break;
                b.transform.position = Vector3.Lerp(posA, posB, progress / swapDuration);
                progress += Time.deltaTime;
                yield return 0;
            }

            if (b != null && chip.destroing == false)
            {
                chip.transform.position = posB;
                chip.movementID = SessionAssistant.Instance.GetMovementID();
            }

            sb.waitChip = false;

            // An empty bubble swallows the target chip rather than replacing it, unless it was
            // popped on the way.
            if (hideChip && slotB.GetChip() && chip.destroing == false)
            {
                EatSlotContent(slotB.slot);
            }
            else
            {
                if (chip.destroing == false) slotB.SetChip(chip);
            }

            _movingUp = false;
            SessionAssistant.Instance.Animate(-1);
            SessionAssistant.Instance.EventCount++;
        }

		#region Service

		/// <summary>
		/// Only ids 0–5, the Xmas nut, Jam and 21–25 can be swallowed. EatSlotContent and
		/// DestroyChipFunction check the same list, so any change must be made in all three places.
		/// </summary>
		private bool CanEat(Slot slot)
		{
			if(!CanMove(slot)) return false;
		    int chipId = slot.GetChip().id;
			if(chipId >= 0 && chipId <= 5 ||
				chipId == (int)ChipSet.ChipId.ChipIdXmas_Nut ||
				chipId == (int)CollectItemId.Jam ||
				chipId >= 21 && chipId <= 25)
			{
				return true;
			}
		    return false;
		}

		private bool CanMove(Slot slot)
		{
			// Rejects empty slots, shelled chips, blocked slots and other bubbles, so two bubbles
			// never swap.
			if(slot.GetChip() == null || slot.GetChip() && slot.GetChip().shell != null || slot.GetBlock())
			{
				return false;
			}
			if(slot.GetChip().chipType == "Bubble")
			{
				return false;
			}
			return true;
		}




		/// <summary>
		/// Takes over the chip in slot: copies its sprite, id and lock flags onto the bubble's
		/// chip, hides the original and places the bubble's chip in that slot. A Jam id also tells
		/// JuiceMiniLogic that juice is now inside a bubble. The slot must hold a chip.
		/// </summary>
		void EatSlotContent(Slot slot)
		{
            int chipId = slot.GetChip().id;
            if (chipId >= 0 && chipId <= 5 ||
                chipId == (int)ChipSet.ChipId.ChipIdXmas_Nut ||
                chipId == (int)CollectItemId.Jam ||
                chipId >= 21 && chipId <= 25)
            {
                if (chipId == (int)CollectItemId.Jam)
                {
                    SessionAssistant.logic.GetMiniLogic<JuiceMiniLogic>().AddJuiceInBubble();
                }

                insiderImage.sprite = slot.GetChip().artRoot.GetComponent<SpriteRenderer>().sprite;
					insiderImage.color = new Color(1f, 1f, 1f, 1f);
					// The bubble's chip takes the eaten id, so later checks such as the Jam test
					// in MainRoutine see the content rather than the bubble.
					GetChip().id = chipId;
					GetChip().lockDestroy = slot.GetChip().lockDestroy;
					GetChip().lockSwap = slot.GetChip().lockSwap;
					GetChip().lockMatch = slot.GetChip().lockMatch;
					GetChip().lockReplace = slot.GetChip().lockReplace;
					GetChip().lockGravity = slot.GetChip().lockGravity;
		    
                    slot.GetChip().HideChip();
					slot.SetChip(GetChip());
                    insiderEmpty = false;
            }
            else
            {
                Debug.LogError("Wrong chip in Bubble!");
            }
		}
        
		#endregion



        #region ClearFunction


        /// <summary>
        /// If a goal counts bubbles, the bubble is simply removed; otherwise its content is
        /// put back first.
        /// </summary>
        IEnumerator DestroyChipFunction()
        {
            matching = true;

            var logic = SessionAssistant.logic;
            CollectItemData collectitem = new CollectItemData() 
            { id = (int)CollectItemId.Bubble, item = transform, bornPos = transform.position };
            // A true result means a goal took the bubble; the content is discarded and the bubble
            // despawns at once, with no destroy animation.
            if (logic.Collect(collectitem))
            {
                AudioAssistant.Instance.Shot("ChipCrush");
                _chip.collapseToPowerup = false;
                matching = false;
                _chip.ParentRemove();
                Despawn();
                yield break;
            }

            // Otherwise the swallowed chip is respawned in the bubble's slot according to its id;
            // for example, id 3 becomes GetNewBerry(x, y, pos, 3).
            if (insiderEmpty == false)
            {
                Slot slot = GetChip().parentSlot.slot;
                int chipId = GetChip().id;
                if (chipId >= 0 && chipId <= 5)
                {
                    FieldAssistant.Instance.GetNewBerry(slot.x, slot.y, slot.transform.position, chipId);
                }
                else if (chipId == (int)ChipSet.ChipId.ChipIdXmas_Nut)
                {
                    FieldAssistant.Instance.GetNewNut(slot.x, slot.y, slot.transform.position);
                }
                else if (chipId == (int)CollectItemId.Jam)
                {
                    FieldAssistant.Instance.GetNewJuice(slot.x, slot.y, slot.transform.position);
                }
                else if (chipId >= 21 && chipId <= 25)
                {
                    FieldAssistant.Instance.GetNewBombByRadius(slot.x, slot.y, slot.transform.position, chipId);
                }
                else
                {
                    Debug.LogError("Wrong chip in Bubble!");
                }
            }

            // collapseToPowerup chooses a fade-out over the destroy animation with its sound.
            if (_chip.collapseToPowerup)
            {
                yield return StartCoroutine(FadeChipRoutine());
            }
            else
            {
                yield return StartCoroutine(DestroyChipNowRoutine());
            }
        }

        /// <summary>
        /// Both removal routines release the slot after 0.1 s, then wait for the animation to end
        /// before despawning.
        /// </summary>
        private IEnumerator FadeChipRoutine()
        {
            _chip.PlayAnimation("FadeOut");
            yield return new WaitForSeconds(0.1f);
            matching = false;
            _chip.ParentRemove();
            yield return new WaitWhile(() => _chip.AnimationIsPlaying);
            Despawn();
        }

        IEnumerator DestroyChipNowRoutine()
        {
            // Setting destroing makes MainRoutine and the move loops stop acting on this chip.
            GetChip().destroing = true;
            _chip.PlayAnimation("Destroy");
            AudioAssistant.Instance.Shot("ChipCrush");
            yield return new WaitForSeconds(0.1f);
            matching = false;
            GetChip().ParentRemove();
            yield return new WaitWhile(() => _chip.AnimationIsPlaying);
            Despawn();
        }


        public void ClearChipFunction()
        {
            StartCoroutine(DestroyChipFunction());
        }
        #endregion



        /// <summary>
        /// Caches the Chip component lazily; code that reads _chip directly depends on an earlier
        /// GetChip call having filled it.
        /// </summary>
        public override Chip GetChip()
		{
			if(_chip == null)
			{
				_chip = GetComponent<Chip>();
			}
			return _chip;
		}

        /// <summary>
        /// Keeps allBubbles in step with the pool state: a bubble on the board is listed.
        /// </summary>
        public override void OnPoolEnter()
        {
            base.OnPoolEnter();
            FieldAssistant.Instance.allBubbles.Remove(this);
        }

        public override void OnPoolExit()
        {
            base.OnPoolExit();
            FieldAssistant.Instance.allBubbles.Add(this);
        }
	}
}
