/*
 * A block with several levels sits over a slot. It stops the slot's gravity and locks and hides
 * the slot's chip until hits bring its level to zero. Initialize saves the slot and chip settings
 * into the _def fields and skins the renderers from the sprite group picked by color. TryCrush is
 * reached from explosions inside the block or from matches of its own color next to it. It lowers
 * the level at most once per session event and copies the level into the field's block grid. On
 * the last hit it restores the saved settings, reports a Clover collection, and destroys the block
 * after the Destroy clip.
 */
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
	public class ColorBlock : Block
	{
		public SpriteRenderer[] spritesToSet;

		[SerializeField] private string _spriteCollectionName;

		public override void Initialize()
		{
			var spriteCollection = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<SpriteCollection>("uibundle", _spriteCollectionName, true);

			// Recording the current event count makes TryCrush ignore hits that arrive in the same
			// event the block was initialized in.
			_birth = MonoSingleton<SessionAssistant>.Instance.EventCount;

			// Saved so the final hit in TryCrush can give the slot back its previous gravity
			// setting.
			_defSlotGravity = slot.gravity;
			slot.gravity = false;

			var chip = slot.GetChip();
			if (chip)
			{
				// The chip's lock flags are saved before being forced on, so TryCrush can restore
				// them when the block breaks.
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

			Sprite[] sprites = spriteCollection.GetSpriteGroup(color).sprites;

			if (color >= 0 && sprites != null)
			{
				// Sprites are copied pairwise up to the shorter array; for example, 3 renderers
				// and 2 sprites fill only renderers 0 and 1.
				for (int i = 0; i < Mathf.Clamp(spritesToSet.Length, 0, sprites.Length); i++)
				{
					spritesToSet[i].sprite = sprites[i];
				}
			}

			// A block that starts at level 1 hides renderer 1, matching what TryCrush does when a
			// hit takes the level down to 1.
			if (level == 1)
			{
				spritesToSet[level].gameObject.SetActive(false);
			}
		}

		public override bool ProcessMatchIn()
		{
			return true;
		}

		public override bool ProcessExplodeIn()
		{
			TryCrush();
			return true;
		}

		public override bool ProcessMatchNear(int nearId)
		{
			// Only a neighbouring match whose id equals the block's color damages it; any other
			// neighbouring match returns false.
			if (nearId != color) return false;

			TryCrush();
			return true;
		}

		/// <summary>
		/// level уменьшаем - когда level = 0 то разрушаемся - вызывает эффект 
		/// </summary>
		/// <param name="force"></param>
		public override void TryCrush(bool force = false)
		{
			// _birth stores the event count of the last hit, so the block loses at most one level
			// per session event, and none in the event it was created or once it is broken.
			if (_birth == MonoSingleton<SessionAssistant>.Instance.EventCount || level <= 0)
				return;

			_birth = MonoSingleton<SessionAssistant>.Instance.EventCount;

			Animation animation = GetComponent<Animation>();

			//спавн эффекта разрушения
			var eb = MonoSingleton<PoolManager>.Instance.ColorBoxCrushEffect_Pool.GetObject()
				.Spawn(null, transform.position);
			eb.GetComponent<IPainter>().SetColor(this.color);

			MonoSingleton<AudioAssistant>.Instance.Shot("GrassCrush");

			level--;
			// Keeps the field's per-slot block grid in step with the remaining level.
			MonoSingleton<FieldAssistant>.Instance.field.blocks[slot.x, slot.y] = level;

			if (level == 1)
			{
				spritesToSet[level].gameObject.SetActive(false);
			}

			//если уровень больше 0 то проигрываем анимацию разрушения
			if (level > 0)
			{
				animation.Play("Damage");
			}

			//если уровень == 0 то проигрываем анимацию взрыва
			if (level == 0)
			{
				animation.Play("Destroy");

				// Gravity is restored and recomputed before the chip is unlocked, so the freed
				// chip takes part in falling again.
				slot.gravity = _defSlotGravity;
				SlotGravity.Reshading();

				if (slot.GetChip())
				{
					slot.GetChip().lockSwap = _defChipLockSwap;
					slot.GetChip().lockMatch = _defChipLockMatch;
					slot.GetChip().lockGravity = _defChipLockGravity;
					slot.GetChip().lockReplace = _defChipLockReplace;
					slot.GetChip().artRoot.SetActive(true);
				}

				// The collect request creates its flying object through objGenerator, taken from
				// the FlyToy pool at the block's position.
				var collector = SessionAssistant.logic;
				var data = new CollectItemData
				{
					id = (int) CollectItemId.Clover,
					bornPos = transform.position,
					item = transform,
					objGenerator = () => MonoSingleton<PoolManager>.Instance.FlyToy_Pool.GetObject()
						.Spawn(null, transform.position).gameObject
				};

				collector.Collect(data);

				// Destruction waits for the length of the Destroy clip so the animation can play
				// out.
				var time = animation.GetClip("Destroy").length;
				Destroy(gameObject, time);
			}
		}
	}
}
