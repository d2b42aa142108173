/*
 * Implements a layered obstacle that sits on a slot and loses one level per crush. Initialize
 * saves the slot's gravity and the covered chip's lock flags, then turns gravity off and locks and
 * hides the chip. When TryCrush takes the level to zero, those saved values are restored, the
 * field's block map is updated and the object is destroyed. The _birth stamp, compared with the
 * session's EventCount, allows at most one unforced crush per event.
 */
using UnityEngine;

namespace Match3Engine
{
	public class Block : Immovable
	{
		public int level = 1;
		public bool persistant;
		public Sprite[] sprites;
		protected Animation _animation;
		protected SpriteRenderer _sr;
		/// <summary>
		/// Holds the EventCount value from Initialize or the last crush; an unforced TryCrush in
		/// that same event is ignored.
		/// </summary>
		protected int _birth;
		public int color = -1;

		protected bool _defChipLockSwap;
		protected bool _defChipLockMatch;
		protected bool _defChipLockGravity;
		protected bool _defChipLockReplace;
		protected bool _defSlotGravity;




		private void Awake()
		{
			_animation = GetComponent<Animation>();
			_sr = GetComponent<SpriteRenderer>();

			FieldAssistant.Instance.CacheItem(this);
		}

	    void OnDestroy()
	    {
            if(FieldAssistant.HasInstance) FieldAssistant.Instance.RemoveCachedItem(this);
	    }




		public void StopAnimation()
		{
			_animation.Stop();
		}

		public void PlayAnimation(string name)
		{
			_animation.Play(name);
		}

		/// <summary>
		/// Must run after slot is assigned; the _def fields saved here are what TryCrush restores
		/// once the level reaches zero.
		/// </summary>
		public override void Initialize()
		{
			_birth = SessionAssistant.Instance.EventCount;
			_defSlotGravity = slot.gravity;
			slot.gravity = false;
		    
            Chip chip = slot.GetChip();
			if(chip)
			{
				_defChipLockMatch = chip.lockMatch;
				_defChipLockSwap = chip.lockSwap;
				_defChipLockGravity = chip.lockGravity;
				_defChipLockReplace = chip.lockReplace;
				chip.lockSwap = true;
				chip.lockMatch = true;
				chip.lockGravity = true;
				chip.lockReplace = true;
				chip.artRoot.SetActive(false);
			}
			// Sprites are indexed by level minus one, so level 3 shows sprites[2]; level must lie
			// between 1 and sprites.Length.
			_sr.sprite = sprites[level-1];
		}

        public virtual bool ProcessMatchIn()
        {
            return true;
        }

		public virtual bool ProcessExplodeIn()
		{
			TryCrush();
		    return true;
		}

		public virtual bool ProcessMatchNear(int nearId)
		{
			TryCrush();
		    return true;
		}

		public virtual bool ProcessClear()
		{
			// Setting level to 1 before a forced crush makes its single decrement reach zero, so
			// the block is removed at once.
			level = 1;
			TryCrush(true);
		    return true;
		}



		public virtual void TryCrush(bool force = false)
		{
			if(_birth == SessionAssistant.Instance.EventCount && !force) return;
			_birth = SessionAssistant.Instance.EventCount;
			PoolManager.Instance.BlockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            AudioAssistant.Instance.Shot("BlockCrush");
			level--;
			FieldAssistant.Instance.field.blocks[slot.x, slot.y] = level;
			if(level == 0)
			{
				slot.gravity = _defSlotGravity;
				SlotGravity.Reshading();
				if(slot.GetChip())
				{
					slot.GetChip().lockSwap = _defChipLockSwap;
					slot.GetChip().lockMatch = _defChipLockMatch;
					slot.GetChip().lockGravity = _defChipLockGravity;
					slot.GetChip().lockReplace = _defChipLockReplace;
					slot.GetChip().artRoot.SetActive(true);
				}
				if(color != -1)
				{
					var collectLevelLogic = SessionAssistant.logic;
					var itemData = new CollectItemData() {id = (int)CollectItemId.ColorBlock, bornPos = transform.position, item = transform, simple = true};
					if(collectLevelLogic.Collect(itemData))
					{
					}
				}
				slot.SetBlock(null);
				Destroy(gameObject);
			}
			else
			{
				_animation.Play("Destroy");
				_sr.sprite = sprites[level-1];
			}
		}
	}
}
