/*
 * A basket collects counted fruits of one id at a time from a list and shows progress as a fill
 * level and a row of fruit slots. Init adds the basket to the static allBaskets list, works out
 * what percentage one fruit and one slot are worth, and selects the first fruit. AddFruits counts
 * solutions of the current fruit id and lights a slot each time the fill passes that slot's share.
 * At maxFruits it moves to the next fruit. After the last fruit it crushes its parts, reports a
 * collection under its own id, and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System.Linq;

namespace Match3Engine
{
	public class FruitsBasket : MonoBehaviour
	{
		public static List<FruitsBasket> allBaskets;

		public int id;
		public Sprite[] fruits;
		public SpriteRenderer icon;
		public Transform fruitsDropPosition;
		public GameObject[] fruitsSlots;

		public int x;
		public int y;

		public Sprite[] frontColors;
		public Sprite[] mainColors;

		public SpriteRenderer frontPanel;
		public SpriteRenderer colorFilled;

		int _maxFruits;
		int _currentFruitsCount;
		int[] _fruitsArr;
		int _fruitIndex;
		int _currentFruitId;
		BasketPart[] _parts;
		SessionAssistant.Solution _prevSolution;
		Animation _animation;
		int _fruitsPercent;
		int _slotPercent;

		public void Init(int maxFruits, int[] fruitsArr, BasketPart[] parts, int x ,int y)
		{
			_maxFruits = maxFruits;
			_fruitsArr = fruitsArr;
			_parts = parts;
			this.x = x;
			this.y = y;

			if (allBaskets == null)
				allBaskets = new List<FruitsBasket>();

			allBaskets.Add(this);

			foreach (var s in fruitsSlots)
			{
				s.SetActive(false);
			}

			// Integer percentages: 3 max fruits make each fruit worth 33, and 4 slots make each
			// slot worth 25.
			_fruitsPercent = 100 / _maxFruits;
			_slotPercent = 100 / fruitsSlots.Length;

			_animation = GetComponent<Animation>();
			_fruitIndex = -1;
			SetNextFruit();
		}

		public void AddFruits(SessionAssistant.Solution solution)
		{
			// A solution that is the latest one counted by any basket is ignored.
			foreach (var b in allBaskets)
			{
				if (solution == b._prevSolution)
				{
					return;
				}
			}
			
			if (solution.id == _currentFruitId)
			{
				_currentFruitsCount += solution.count;

				// With fruit 33 and slot 25, a count of 2 gives value 66, lights 66 / 25 = 2
				// slots, and sets the fill to 0.66.
				float value = _fruitsPercent * _currentFruitsCount;
				int count = (int)value / _slotPercent;

				colorFilled.material.SetFloat("_Filled", value/100f);

				if (count > fruitsSlots.Length)
					count = fruitsSlots.Length;

				for (int i = 0; i < count; i++)
				{
					if (!fruitsSlots[i].activeInHierarchy)
					{
						fruitsSlots[i].SetActive(true);
						fruitsSlots[i].GetComponent<Animation>().Play();
					}
				}

				// Reaching the limit calls SetNextFruit, which resets the count and hides the
				// slots; when no fruit is left, the basket is destroyed.
				if (_currentFruitsCount >= _maxFruits)
				{
					if (!SetNextFruit())
					{
						DestroyBasket();
					}
				}

				// Recorded only for solutions that matched this basket's current fruit.
				_prevSolution = solution;
			}
		}

		void DestroyBasket()
		{
			foreach (var p in _parts)
				p.TryCrush(true);

			GetComponent<SpriteRenderer>().enabled = false;

			// Hides every sprite of the basket, its own renderer included, then re-enables the
			// fruit slot renderers at order 101 for the closing animation.
			var sprs = GetComponentsInChildren<SpriteRenderer>();
			foreach (var s in sprs)
			{
				s.enabled = false;
			}
			for (int i = 0; i < fruitsSlots.Length; i++)
			{
				fruitsSlots[i].GetComponent<SpriteRenderer>().enabled = true;
				fruitsSlots[i].GetComponent<SpriteRenderer>().sortingOrder = 101;
			}

			_animation.Play();

			var collector = SessionAssistant.logic;
			var data = new CollectItemData
			{
				id = id,
				item = transform,
				bornPos = transform.position
			};

			collector.Collect(data);

			Destroy(gameObject, 0.7f);
		}

		bool SetNextFruit()
		{
			_fruitIndex++;

			// Returns false once every entry in the fruit list has been used.
			if (_fruitIndex >= _fruitsArr.Length)
			{
				return false;
			}

			_currentFruitsCount = 0;

			int fruitId = _fruitsArr[_fruitIndex];

			//Если ничего не указано то задаем цвета случайным образом
			if (fruitId == -1)
			{
				int randIndex = Random.Range(0, SessionAssistant.logic.GetNeedCollectList().Count);
				fruitId = SessionAssistant.logic.GetNeedCollectList()[randIndex];
			}

			_currentFruitId = fruitId;

			// fruitId indexes mainColors, frontColors and fruits, so each array needs an entry for
			// every id used.
			GetComponent<SpriteRenderer>().sprite = mainColors[fruitId];
			frontPanel.sprite = frontColors[fruitId];

			foreach (var s in fruitsSlots)
			{
				s.GetComponent<SpriteRenderer>().sprite = fruits[fruitId];
				s.SetActive(false);
			}

			colorFilled.material.SetFloat("_Filled", 0); //обнуляем заливку

			return true;
		}
	}
}
