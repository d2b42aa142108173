/*
 * Implements a pooled juice chip that stays in the field's juice list while out of the pool. After
 * each move that leaves it resting on a collector cell, it tries to hand itself to the session
 * logic as a collected item. Matches can't destroy it, and hiding is passed to the juice
 * mini-logic.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
	public class Juice : ChipBehaviour
	{
		public SpriteRenderer Sr;
		public Sprite[] sprites;
		
		private Chip _chip;
		private int _prevMovementId = -1;
		
		private void Awake()
		{
			if (!Sr) {
				Sr = GetComponentInChildren<SpriteRenderer>();
			}
			
			_chip = GetComponent<Chip>();
			_chip.chipType = "Juice";
			_chip.onHide = OnHideChip;
		}
		
		private void OnDestroy()
		{
			matching = false;
			if (MonoSingleton<FieldAssistant>.HasInstance) {
				MonoSingleton<FieldAssistant>.Instance.allJuices.Remove(this);
			}
		}
		
		private void Update()
		{
			// Runs once per movementID value, and only when the chip rests in a slot with a
			// collector and is neither gravity-locked nor mid-swap.
			if (_chip.movementID != _prevMovementId && _chip.parentSlot && !_chip.lockGravity && !_chip.swappingAnim && _chip.parentSlot.slot && _chip.parentSlot.slot.GetCollector()) {
				_prevMovementId = _chip.movementID;
				StartCoroutine(CollectChipFunction());
			}
		}

		public override void OnPoolEnter()
		{
			base.OnPoolEnter();
			
			matching = false;
			_chip.StopAnimation();
			StopAllCoroutines();
			MonoSingleton<FieldAssistant>.Instance.allJuices.Remove(this);
		}

		public override void OnPoolExit()
		{
			base.OnPoolExit();
			
			_chip.lockDestroy = true;
			_chip.lockMatch = true;
			_chip.lockReplace = true;
			_chip.bonus = true;
			
			// Resets the art offset and scale left from an earlier use before fading in.
			_chip.artRoot.transform.localPosition = Vector3.zero;
			_chip.artRoot.transform.localScale = Vector3.one;
			_chip.PlayAnimation("FadeIn", false);
			
			MonoSingleton<FieldAssistant>.Instance.allJuices.Add(this);
		}

		public override Chip GetChip()
		{
			return _chip;
		}
		
		public void DestroyChipFunction()
		{
			  // Cancels destroy requests; juice leaves the field only by being collected.
			  _chip.destroing = false;
		}

		public void CollectJuice()
		{
			StartCoroutine(CollectChipFunction());
		}
		
		private IEnumerator CollectChipFunction()
		{
			matching = true;
			
			yield return new WaitForSeconds(0.2f);
			
			var logic = SessionAssistant.logic;
			{
				var collectData = new CollectItemData();
				collectData.id = _chip.id;
				collectData.item = transform;
				collectData.bornPos = transform.position;
				
				// If the logic refuses the item, the juice stays and only matching is reset.
				if (logic.Collect(collectData)) {
					MonoSingleton<AudioAssistant>.Instance.Shot("JamBottom");
					matching = false;
					_chip.ParentRemove();
					Despawn();
					
					yield break;
				}
			}
			
			matching = false;
		}
		
		private bool OnHideChip()
		{
			SessionAssistant.logic.GetMiniLogic<JuiceMiniLogic>().HideJuice(this);
			
			return true;
		}
	}
}
