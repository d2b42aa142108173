/*
 * Implements a pooled lizard chip that joins the field cache when it is taken from the pool and
 * leaves it when returned or destroyed. Clearing it counts toward the lizard goal through the
 * session logic and returns it to the pool. Hiding is passed to the lizard mini-logic.
 */
using System.Collections;
using UnityEngine;
using Slot = Match3Engine.Slot;

namespace Match3Engine
{
	public class Lizard : ChipBehaviour
	{
		public SpriteRenderer Sr;
		public Sprite[] sprites;
		public Sprite[] frames;
		
		private Chip _chip;
		
		private void Awake()
		{
			if (!Sr) {
				Sr = GetComponentInChildren<SpriteRenderer>();
			}
			
			_chip = GetComponent<Chip>();
			_chip.chipType = "Lizard";
			_chip.onHide = OnHideChip;
		}
		
		private void OnDestroy()
		{
			matching = false;
			if (MonoSingleton<FieldAssistant>.HasInstance) {
				MonoSingleton<FieldAssistant>.Instance.RemoveCachedItem(this);
			}
		}
		
		public override void OnPoolEnter()
		{
			base.OnPoolEnter();
			
			matching = false;
			_chip.StopAnimation();
			StopAllCoroutines();
			MonoSingleton<FieldAssistant>.Instance.RemoveCachedItem(this);
		}

		public override void OnPoolExit()
		{
			base.OnPoolExit();

			_chip.lockReplace = true;
			// Resets the art offset and scale left from an earlier use before the fade-in.
			_chip.artRoot.transform.localPosition = Vector3.zero;
			_chip.artRoot.transform.localScale = Vector3.one;
			_chip.PlayAnimation("FadeIn", false);
			MonoSingleton<FieldAssistant>.Instance.CacheItem(this);
		}
		
		public override Chip GetChip()
		{
			return _chip;
		}
		
		private bool OnHideChip()
		{
			SessionAssistant.logic.GetMiniLogic<LizardMiniLogic>().HideLizard(this);
			
			return true;
		}

		/// <summary>
		/// Clearing follows the same path as destroying.
		/// </summary>
		private void ClearChipFunction()
		{
			StartCoroutine(DestroyChipFunction());
		}
		
		/// <summary>
		/// The goal uses the lizard item id, while the flying copy is taken from the pool indexed by the
		/// chip's own id.
		/// </summary>
		private IEnumerator DestroyChipFunction()
		{
			// A destroy-locked lizard cancels the request and stays in place.
			if (_chip.lockDestroy) {
				_chip.destroing = false;
				yield break;
			}
			matching = true;
			
			var logic = SessionAssistant.logic;
			var collectData = new CollectItemData();
			collectData.id = (int)CollectItemId.Lizard;
			collectData.item = transform;
			collectData.bornPos = transform.position;
			collectData.objGenerator = () => MonoSingleton<PoolManager>.Instance.CollectLizard_Pools[_chip.id].GetObject().Spawn(null, Vector3.down * 100f).gameObject;
			// If the logic refuses the item, the lizard stays in its cell and only matching is
			// reset.
			if (logic.Collect(collectData)) {
				MonoSingleton<AudioAssistant>.Instance.Shot("JamBottom");
				_chip.collapseToPowerup = false;
				matching = false;
				_chip.ParentRemove();
				Despawn();
			} else {
				Debug.Log("<color=red>Error - Not Collect Lizard!</color>");
				matching = false;
			}
		}
	}
}
