/*
 * Implements a ground tile chip that can carry lock layers and jewels. Each hit removes one lock
 * layer. With no locks left, a hit either collects the jewels as a goal item or plays the destroy
 * routine. The tile redraws its borders against neighbouring cells whenever the session's change
 * counter moves.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
	public class Ground : ChipBehaviour
	{
		public Sprite[] locksSprites;
		public Sprite[] jewelsSprites;
		public Sprite[] sprites;
		
		public int LockPower;
		public int Jewels;
		
		private BorderedTile _tile;
		private SpriteRenderer _sr;
		private SpriteRenderer _midSr;
		private SpriteRenderer _topSr;
		
		private Chip _chip;
		
		private int _prevChangesId;
		private bool _updateBorders;
		private float _nextUpdateTime;
		
		private void Awake()
		{
			_chip = GetComponent<Chip>();
			_chip.friable = true;
			_chip.lockSwap = true;
			_chip.lockMatch = true;
			_chip.lockReplace = true;
			
			MonoSingleton<FieldAssistant>.Instance.CacheItem(this);
			
			_sr = GetComponent<SpriteRenderer>();
			_tile = GetComponent<BorderedTile>();
		}
		
		private void OnDestroy()
		{
			matching = false;
			if (MonoSingleton<FieldAssistant>.HasInstance) {
				MonoSingleton<FieldAssistant>.Instance.RemoveCachedItem(this);
			}
		}
		 
		private void Update()
		{
			// Border refreshes are throttled: a change marks them stale, and at most one refresh
			// is scheduled per 0.2 s, running 0.1 s later. A change at time 1.0 refreshes at 1.1;
			// a further change at 1.05 is scheduled only after 1.2.
			if (_prevChangesId != MonoSingleton<SessionAssistant>.Instance.changes) {
				_prevChangesId = MonoSingleton<SessionAssistant>.Instance.changes;
				_updateBorders = true;
			}
			
			if (_updateBorders && Time.time > _nextUpdateTime) {
				_updateBorders = false;
				_nextUpdateTime = Time.time + 0.2f;
				Invoke("UpdateBorders", 0.1f);
			}
		}

		public void Initialize()
		{
			// The base sprite follows the chip id when a sprite exists for it.
			if (_chip.id < sprites.Length) {
				_sr.sprite = sprites[_chip.id];
			}
			
			SetLockPower(LockPower);
			UpdateBorders();
		}

		public override Chip GetChip()
		{
			return _chip;
		}

		public void SetLockPower(int power)
		{
			// Negative power is clamped to 0. Power n shows locksSprites[n - 1] on a child sprite
			// that is created on first use and drawn above the jewel layer.
			LockPower = Mathf.Max(0, power);
 			
			if (LockPower > 0) {
				if (_topSr == null) {
					_topSr = Utils.CreateChildSprite(transform, "TopSr", _sr.sortingOrder + 4);
				}
				_topSr.sprite = locksSprites[LockPower - 1];
			} else if (_topSr) {
				Destroy(_topSr);
			}
		}

		public void SetJewels(int count)
		{
			// Works like the locks: n jewels show jewelsSprites[n - 1] on a child sprite drawn
			// between the base and the lock layer.
			Jewels = Mathf.Max(0, count);
			
			if (Jewels > 0) {
				if (_midSr == null) {
					_midSr = Utils.CreateChildSprite(transform, "MidSr", _sr.sortingOrder + 3);
				}
				_midSr.sprite = jewelsSprites[Jewels - 1];
			} else if (_midSr) {
				Destroy(_midSr);
			}
		}
		
		/// <summary>
		/// Drops every lock layer and unlocks destroy, then goes straight to the unlocked destroy
		/// path.
		/// </summary>
		private void ClearChipFunction()
		{
			_chip.lockDestroy = false;
			SetLockPower(0);
			StartCoroutine(DestroyChipFunction());
		}
		
		private IEnumerator DestroyChipFunction()
		{
			// With LockPower 2, the first hit leaves 1 and the second leaves 0 and unlocks
			// destroy; both cancel the destroy. The third hit removes the tile.
			if (LockPower <= 0) {
				matching = true;
				
				if (Jewels > 0) {
					var logic = SessionAssistant.logic;
					var collectData = new CollectItemData();
					collectData.id = _chip.id;
					collectData.item = transform;
					collectData.bornPos = transform.position;
					collectData.objGenerator = () => MonoSingleton<PoolManager>.Instance.GroundCoin_Pool.GetObject().Spawn(null, Vector3.down * 100f).gameObject;
					// When the goal accepts the jewels, the tile is removed at once without the
					// crush animation. Otherwise it falls through to the normal destroy.
					if (logic.Collect(collectData)) {
						matching = false;
						_chip.ParentRemove();
						Destroy(gameObject);
						yield break;
					}
				}
				
				yield return StartCoroutine(DestroyChipNowRoutine());
			} else {
				SetLockPower(LockPower - 1);
				_chip.destroing = false;
				MonoSingleton<PoolManager>.Instance.BlockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
				if (LockPower == 0) {
					_chip.lockDestroy = false;
				}
			}
		}

		private IEnumerator DestroyChipNowRoutine()
		{
			Animation anim = GetComponent<Animation>();
			_chip.PlayAnimation ("Destroy", false);
			
			MonoSingleton<AudioAssistant>.Instance.Shot("ChipCrush");
			
			SetJewels(0);
			
			// Crush effects exist only for ids 0 to 5.
			if (_chip.id <= 5) {
				MonoSingleton<PoolManager>.Instance.BerryCrushEffect_Pools [_chip.id].GetObject().Spawn(null, transform.position);
			}
			
			yield return new WaitForSeconds(0.1f);
			// The cell is freed after 0.1 s, but the object lives until its animation ends.
			matching = false;
			_chip.ParentRemove();
			
			yield return new WaitWhile(() => anim.isPlaying);
			Destroy(gameObject);
		}

		private void UpdateBorders()
		{
			if (!_chip || !_chip.parentSlot) {
				return;
			}
			
			var chipSlot = _chip.parentSlot.slot;
			foreach (var dir in Utils.DirMap) {
				var o = dir.Value;
				var s = MonoSingleton<FieldAssistant>.Instance.GetSlot(chipSlot.x + o[0], chipSlot.y + o[1]);
				
				if (s != null && s.GetChip() != null) {
					// A side counts as open unless the neighbour is a ground chip or is shelled by
					// Soil; cells that are missing or empty also count as open.
					_tile.Env[dir.Key] = s.GetChip().id != (int)CollectItemId.Ground && (s.GetChip().shell == null || s.GetChip().shell as Soil == null);
				} else {
					_tile.Env[dir.Key] = true;
				}
			}
			
			_tile.UpdateState(false);
		}
	}
}
