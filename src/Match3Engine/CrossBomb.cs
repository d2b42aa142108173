/*
 * Implements a bomb chip that, when destroyed, explodes its own cell at once and then the rest of
 * its row, its column or both, with a small ripple delay. It also shakes the field and passes
 * energy to the session logic. The bomb is registered in the field cache while it exists and keeps
 * matching true while the explosion plays.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
	public class CrossBomb : ChipBehaviour
	{
		public bool horizontal;
		public bool vertical;
		public int color;
		public int energy = 2;
		public SpriteRenderer sr;
		public Sprite[] sprites;
		private Chip chip;
		private int birth;
		
		private void Awake()
		{
			MonoSingleton<FieldAssistant>.Instance.CacheItem(this);
			
			if (!sr) {
				sr = GetComponentInChildren<SpriteRenderer>();
			}
			
			chip = GetComponent<Chip>();
			chip.lockMatch = true;
			chip.lockReplace = true;
			chip.powerup = Chip.PowerupType.Bomb;
			
			birth = MonoSingleton<SessionAssistant>.Instance.EventCount;
			
			MonoSingleton<AudioAssistant>.Instance.Shot("CreateBomb");
			// color picks the sprite only when it is in range; otherwise the prefab's sprite
			// stays.
			if (sprites.Length > 0 && color < sprites.Length) {
				sr.sprite = sprites[color];
			}
		}
		
		private void OnDestroy()
		{
			matching = false;
			if (MonoSingleton<FieldAssistant>.HasInstance) {
				MonoSingleton<FieldAssistant>.Instance.RemoveCachedItem(this);
			}
		}

		private void Start()
		{
			if (GetComponent<Animation>()) {
				GetComponent<Animation>().PlayQueued("BombIdle");
			}
		}

		public override Chip GetChip()
		{
		    return chip;
		}

		private IEnumerator DestroyChipFunction()
		{
			// A bomb created during the current event survives that event, because the destroy is
			// cancelled.
			if (birth == MonoSingleton<SessionAssistant>.Instance.EventCount) {
				chip.destroing = false;
				yield break;
			}
			
			matching = true;
			
			chip.PlayAnimation("Destroy", false);
			
			MonoSingleton<AudioAssistant>.Instance.Shot(Constants.BombCrushSounds[0]);
			
			MonoSingleton<PoolManager>.Instance.BombCrushEffect_Pools[1].GetObject().Spawn(null, transform.position);
			MonoSingleton<PoolManager>.Instance.BombBlotEffect_Pools[1].GetObject().Spawn(null, transform.position);

			if (chip.parentSlot == null) {
				Debug.LogError("[Bomb.DestroyChipFunction] Bomb not in slot");
				matching = false;
				chip.destroing = false;
				yield break;
			}
			// The coordinates are read before ParentRemove detaches the chip from its slot.
			var x = chip.parentSlot.slot.x;
			var y = chip.parentSlot.slot.y;
			
			chip.ParentRemove();

			MonoSingleton<FieldAssistant>.Instance.GetSlot(x, y).ProcessExplode();
			yield return new WaitForEndOfFrame();
			
			const float explosionDelay = 0.5f;
			if (horizontal) {
				var size = MonoSingleton<FieldAssistant>.Instance.FieldWidth;
				for (var i = 0; i < size; i++) {
					if (i == x) {
						continue;
					}
					var slot = MonoSingleton<FieldAssistant>.Instance.GetSlot(i, y);
					if (slot != null)
					{
						var dist = Mathf.Abs(x - slot.x);
						// Cells farther away go off later. On a field 8 wide with the bomb at x 2,
						// the cell at x 6 has dist 4 and waits 0.5 + 4/8 × 0.2 = 0.6 s.
						var delay = explosionDelay + (((float)dist / size) * 0.2f);
						slot.Invoke("ProcessExplode", delay);
					}
				}
			}
			
			if (vertical) {
				var size = MonoSingleton<FieldAssistant>.Instance.FieldHeight;
				// The centre cell has already exploded, so the column loop skips it too.
				for (var i = 0; i < size; i++) {
					if (i == y) {
						continue;
					}
					var slot = MonoSingleton<FieldAssistant>.Instance.GetSlot(x, i);
					if (slot != null) {
						var dist = Mathf.Abs(y - slot.y);
						var delay = explosionDelay + (((float)dist / size) * 0.2f);
						slot.Invoke("ProcessExplode", delay);
					}
				}
			}

			// The impact radius scales with the larger side of the field.
			MonoSingleton<AnimationAssistant>.Instance.Explode(transform.position, Mathf.Max(MonoSingleton<FieldAssistant>.Instance.FieldWidth, MonoSingleton<FieldAssistant>.Instance.FieldHeight) * 0.4f, 15f, 0.2f);
			
			SessionAssistant.logic.CollectEnergy(energy, this);
			
			// Keeps matching set for 0.35 s before the bomb object is destroyed.
			yield return new WaitForSeconds(0.35f);
			matching = false;
			Destroy(gameObject);
		}
	}
}
