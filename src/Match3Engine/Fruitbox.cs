/*
 * A box blocker loses one level per session event when hit. At zero it bursts, scattering new
 * fruit or nut chips of its id into random slots, and it returns to full level 0.8 s later. A
 * final hit raises SessionAssistant.waiting and ChipConvertRoutine lowers it at the end; a
 * non-final hit lowers it again at once. The routine reserves target slots in a shared selection
 * list so that boxes bursting at the same time pick different slots. It then flies a chip from
 * each of the box's chip positions and either places the new chip or keeps an old one whose id is
 * already collected.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
	public class Fruitbox: Block
	{
		public Sprite[] chipSprites;
		public Transform[] chipSlots;
		public Sprite[] levelSprites;
		public SpriteRenderer levelSr;

		SpriteRenderer[] _chipRenderers;

		public override void Initialize()
		{
			slot.gravity = false;

			_birth = MonoSingleton<SessionAssistant>.Instance.EventCount;

			_chipRenderers = new SpriteRenderer[chipSlots.Length];
			for (int i = 0; i < chipSlots.Length; i++)
			{
				_chipRenderers[i] = chipSlots[i].GetComponent<SpriteRenderer>();
				// Every chip renderer shows sprites[id], the sprite for this box's id.
				_chipRenderers[i].sprite = sprites[id];
			}
		}

		public override void TryCrush(bool force = false)
		{
			// The event is recorded before the level check, so a hit on a broken box still uses up
			// that event.
			if (_birth == MonoSingleton<SessionAssistant>.Instance.EventCount)
				return;

			_birth = MonoSingleton<SessionAssistant>.Instance.EventCount;

			if (level <= 0)
				return;

			// Matched by the decrement below on a non-final hit, or by the end of
			// ChipConvertRoutine after a burst.
			MonoSingleton<SessionAssistant>.Instance.waiting++;

			MonoSingleton<PoolManager>.Instance.LockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
			MonoSingleton<AudioAssistant>.Instance.Shot("RopeCrush");

			level--;

			if (level <= 0)
			{
				level = 0;

				foreach (var r in _chipRenderers)
				{
					r.enabled = false;
				}

				levelSr.enabled = false;

				// Asks for five target slots. Flying chips start from chipSlots by index, so
				// chipSlots needs at least as many entries as slots found.
				StartCoroutine(ChipConvertRoutine(chipSlots, slot.x, slot.y, id, 5));

				// Restore runs on its own 0.8 s timer, whether or not the scatter routine has
				// finished.
				Invoke(nameof(Restore), 0.8f);
			}
			else
			{
				MonoSingleton<SessionAssistant>.Instance.waiting--;
				// levelSprites is indexed by level - 1; for example, level 2 shows
				// levelSprites[1].
				levelSr.sprite = levelSprites[level - 1];
			}
		}

		protected virtual void Restore()
		{
			// Restoring sets level 3, which shows levelSprites[2].
			level = 3;
			levelSr.sprite = levelSprites[level - 1];
			levelSr.enabled = true;

			foreach (var r in _chipRenderers)
			{
				r.enabled = true;
			}
		}

		protected IEnumerator ChipConvertRoutine(Transform[] pos, int centerX, int centerY, int chipId, int pointsCount)
		{
			// These debug checks only log missing inputs; the routine carries on regardless.
			if (ResourceManager.GetGeneralSettings().DebugMode)
			{
				if (pos == null)
					Debug.LogError($"Input parameter (pos) is null!");

				if (SessionAssistant.Instance.GetSelectedSlots(typeof(Fruitbox)) == null)
					Debug.LogError($"globalSelectedSlots is null!");

				if (SessionAssistant.logic.GetNotCollectedList() == null)
					Debug.LogError("Not collected list is null (SessionAssistant.logic.GetNotCollectedList())");

				if (FieldAssistant.Instance == null)
					Debug.LogError("FieldAssistant.main is null");

				if (FieldAssistant.Instance.GetSlot(centerX, centerY) == null)
					Debug.LogError($"Slot in ({centerX},{centerY})  is empty (null)");
			}

			List<Slot> globalSelectedSlots = SessionAssistant.Instance.GetSelectedSlots(typeof(Fruitbox));
			Slot center = FieldAssistant.Instance.GetSlot(centerX, centerY);

			if (center == null)
				yield break;

			Dictionary<Slot, Chip> usedSlots = new Dictionary<Slot, Chip>();

			List<GameObject> particles = new List<GameObject>();

			var notCollected = SessionAssistant.logic.GetNotCollectedList();

			// Removing the box's own chip id makes slots that already hold a chip of that id
			// ineligible in the filter below.
			notCollected.Remove(chipId);

			// A slot qualifies if it can take a chip, is not reserved by another box, has no
			// portal, and is empty or holds a chip whose id is still not collected. Up to
			// pointsCount of these are picked at random.
			var slotsList = FieldAssistant.Instance
				.GetRandomSlots(
					s => FieldAssistant.Instance.CanSetChip(s)
					     && !globalSelectedSlots.Contains(s)
					     && s.GetPortal() == null
					     && (s.GetChip() && notCollected.Contains(s.GetChip().id) || !s.GetChip())
					,
					pointsCount);

			if (ResourceManager.GetGeneralSettings().DebugMode && slotsList == null)
			{
				Debug.LogError("Slots list is null (FieldAssistant.main.GetRandomSlots())");
			}

			//Добавляем в словарь случайные слоты
			// They are also reserved in globalSelectedSlots, so another box bursting meanwhile
			// chooses other slots.
			foreach (var s in slotsList)
			{
				usedSlots.Add(s, null);
				globalSelectedSlots.Add(s);
			}

			//Разница между количество клеток для заполнения и заполнеными слотами useSlots
			int lockedChipsCount = pointsCount - usedSlots.Count;

			SessionAssistant.Instance.Animate(1);
			{
				int counter = 0;
				var keys = new List<Slot>(usedSlots.Keys);

				//Если фрукт GooseBerry ставим гусей иначе фрукта
				foreach (var s in keys)
				{
					if (id == (int)CollectItemId.GooseBerry)
					{
						usedSlots[s] = FieldAssistant.Instance.GetNewNut(s.x, s.y, pos[counter++].position);
					}
					else
					{
						usedSlots[s] = FieldAssistant.Instance.GetNewBerry(s.x, s.y, pos[counter++].position, chipId);
					}

					// Sorting order is raised by 50 so the flying chip draws above the field; it
					// is lowered by the same amount once the chip lands.
					var rend = usedSlots[s].gameObject.GetComponentInChildren<SpriteRenderer>();
					rend.sortingOrder += 50;
					usedSlots[s].transform.SetParent(null);
					var particle = MonoSingleton<PoolManager>.Instance.FlyParticle_Pool.GetObject()
						.Spawn(usedSlots[s].transform, Vector3.zero);
					particles.Add(particle.gameObject);
				}

				// Each leftover chip is created at the box's own slot, from the first position,
				// and is processed as matched at once instead of flying.
				for (int i = 0; i < lockedChipsCount; i++)
				{
					Chip ch = null;

					if (chipId == (int)CollectItemId.GooseBerry)
					{
						ch = FieldAssistant.Instance.GetNewNut(centerX, centerY, pos[0].position);
					}
					else
					{
						ch = FieldAssistant.Instance.GetNewBerry(centerX, centerY, pos[0].position, chipId);
					}

					if (ResourceManager.GetGeneralSettings().DebugMode)
					{
						if (ch == null) Debug.LogError("Chip is null! GetNewBerry or GetNewNut");
					}

					Debug.LogError(ch);
					ch.ProcessMatchIn(); // Эффект лока вызывался здесь
				}

				float maxDuration = 0f;

				//Анимация разлета ягод
				foreach (var s in usedSlots)
				{
					// All flights start together. The routine waits for the longest flight minus
					// 0.2 s, then fades the chips already sitting in the target slots.
					float duration = MonoSingleton<AnimationAssistant>.Instance.CollectElemFlyTo(s.Value.transform,
						s.Key.transform.position, Vector3.up.Rotate2DVec(Random.Range(0, 360)) * 0.5f,
						0.00001f, 0.5f, 0.9f, 0.7f, false, 8f);

					if (duration > maxDuration)
					{
						maxDuration = duration;
					}
				}

				yield return new WaitForSeconds(maxDuration - 0.2f);
				foreach (var s in usedSlots)
				{
					//Затемняем чипы

					if (s.Key.GetChip())
					{
						var rendCh = s.Key.GetChip().GetComponentInChildren<SpriteRenderer>();
						if (rendCh != null)
							rendCh.DOColor(Constants.TRANSPARENT_COLOR, 0.2f);
					}
				}

				yield return new WaitForSeconds(0.15f);

				//Удаляем частицы
				foreach (var p in particles)
				{
					Destroy(p.gameObject);
				}

				int index = 0;
				//Записываем новые чипы в слоты
				foreach (var s in usedSlots)
				{
					var rend = s.Value.gameObject.GetComponentInChildren<SpriteRenderer>();
					rend.sortingOrder -= 50;

					//Если в слоту есть чип и его id содержится в списке собранных то удаляем его
					//Иначе записываем новый чип
					if (s.Key.GetChip())
					{
						if (!notCollected.Contains(s.Key.GetChip().id))
						{
							var prevChipSpr = s.Key.GetChip().gameObject.GetComponentInChildren<SpriteRenderer>();
							prevChipSpr.DOKill();
							prevChipSpr.color = Color.white;

							s.Value.HideChip();

							index += 1;
							continue;
						}
						
						s.Key.GetChip().HideChip();
					}

					index += 1;
					s.Key.SetChip(s.Value);
				}
			}
			yield return new WaitForSeconds(0.1f);
			//Убираем слоту из словаря globalSelectedSlots
			foreach (var s in usedSlots)
			{
				globalSelectedSlots.Remove(s.Key);
			}

			// Matches the waiting increment made in TryCrush and the Animate(1) at the start of
			// the flight.
			SessionAssistant.Instance.waiting--;
			SessionAssistant.Instance.Animate(-1);
		}
	}
}
