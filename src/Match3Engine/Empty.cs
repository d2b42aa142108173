/*
 * Provides an inert filler chip that can't be swapped, matched, destroyed, moved by gravity or
 * replaced, and is kept in the field cache while it exists.
 */
using UnityEngine;

namespace Match3Engine
{
	public class Empty : ChipBehaviour
	{
		private Chip chip;
		
		private void Awake()
		{
			chip = GetComponent<Chip>();
			chip.chipType = "Empty";
			chip.lockSwap = true;
			chip.lockDestroy = true;
			chip.lockMatch = true;
			chip.lockGravity = true;
			chip.lockReplace = true;

			MonoSingleton<FieldAssistant>.Instance.CacheItem(this);
		}

		private void OnDestroy()
		{
			if (MonoSingleton<FieldAssistant>.HasInstance) {
				MonoSingleton<FieldAssistant>.Instance.RemoveCachedItem(this);
			}
		}

		public override Chip GetChip()
		{
			return chip;
		}
		
		/// <summary>
		/// Cancels any destroy request, so the chip stays.
		/// </summary>
		private void DestroyChipFunction()
		{
		    chip.destroing = false;
		}
	}
}
