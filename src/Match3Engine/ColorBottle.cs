/*
 * A bottle block fills with liquid of one target color after another. It hands amounts,
 * reservations and fill progress to a LiquidBottle component and reacts to that component's
 * events. The parameterless Initialize marks the bottle persistent and stops gravity in its slot.
 * The overload taking ColorBottleData sets the color list and capacity and subscribes to OnFilled,
 * OnProccesing and OnEmptied. Each fill reports an Energotank collection and then drains the
 * bottle; each emptying moves on to the next color. After the last color the bottle unsubscribes,
 * plays Destroy, and removes itself from its slot and the field.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;

namespace Match3Engine
{
	public class ColorBottle : Block, ILiquidBottle
	{
		[SerializeField] private LiquidBottle bottleImpl;

		[SerializeField] public SpriteRenderer luquidRenderer;

		[SerializeField] public SpriteRenderer luquidTopRenderer;

		[SerializeField] public SpriteRenderer targetChipRenderer;

		[SerializeField] public AnimationCurve luquidScaleCurve;

		[SerializeField] Sprite[] targetEnumeration;
		[SerializeField] Sprite[] liquidEnumeration;
		[SerializeField] Sprite[] liquidTopEnumeration;

		readonly string _filledParamName = "_Filled";
		int[] _colorEnumeration;
		int _targetColorIndex;
		
		public int TargetColor { get; private set; }

		public float ReservedCapacity => bottleImpl.ReservedCapacity;
		public float FillingProgress => bottleImpl.FillingProgress;
		public float FillingProgressLimit => bottleImpl.FillingProgressLimit;

		public float Capacity
		{
			get { return bottleImpl.Capacity; }
			set { bottleImpl.Capacity = value; }
		}

		public bool Filled => bottleImpl.Filled;
		public bool Emptied => bottleImpl.Emptied;
		public bool FullReserve => bottleImpl.FullReserve;
		public bool EmptyReserve => bottleImpl.EmptyReserve;

		public bool destroyed = false;
		
		public bool IsProcessing() => bottleImpl.Processing;

		void Awake()
		{
			_animation = GetComponent<Animation>();
			// The serialized reference is used if it is set; otherwise the LiquidBottle on the
			// same object is used.
			bottleImpl = bottleImpl ? bottleImpl : GetComponent<LiquidBottle>();
			// -1 means no target color yet, so ItSameColor returns false for every color until
			// Initialize(data) picks one.
			_targetColorIndex = -1;
			TargetColor = -1;

			MonoSingleton<FieldAssistant>.Instance.CacheItem(this);
		}

		private void OnDestroy()
		{
			// The bottle is removed from the cache only while a FieldAssistant instance exists.
			if(MonoSingleton<FieldAssistant>.HasInstance)
				MonoSingleton<FieldAssistant>.Instance.RemoveCachedItem(this);
		}

		public override void Initialize()
		{
			persistant = true;
			slot.gravity = false;
			_birth = MonoSingleton<SessionAssistant>.Instance.EventCount;
		}

		public void Initialize(Match3Level.ColorBottleData data)
		{
			_colorEnumeration = data.colorEnumeration;
			Capacity = data.capacity;
			_targetColorIndex = 0;
			// Filling runs at speed 5; OnFilled raises it to 15 for draining, and OnEmptied sets
			// it back to 5 for the next color.
			bottleImpl.ProccesSpeed = 5f;
			SetLiquidSkin(_targetColorIndex);
			SetFilled(0f);

			bottleImpl.OnFilled += OnFilled;
			bottleImpl.OnProccesing += OnProccesing;
			bottleImpl.OnEmptied += OnEmptied;
		}

		public void ReserveCapacity(float amount)
		{
			bottleImpl.ReserveCapacity(amount);
		}

		public void FillIn(float amount)
		{
			bottleImpl.FillIn(amount);
		}

		/// <summary>
		/// Returns false while TargetColor is -1, even when the color being checked is also -1.
		/// </summary>
		public bool ItSameColor(int checkColor) => TargetColor != -1 && TargetColor == checkColor;
		

		/// <summary>
		/// Matches, explosions and neighbouring matches all return true without changing the
		/// bottle; the liquid changes only through ReserveCapacity and FillIn.
		/// </summary>
		public override bool ProcessMatchIn()
		{
			return true;
		}

		public override bool ProcessExplodeIn()
		{
			return true;
		}

		public override bool ProcessMatchNear(int nearId)
		{
			return true;
		}

		public int GetColorCounts() => _colorEnumeration.Length;

		private void OnFilled(LiquidBottle bottle)
		{
			bottle.ProccesSpeed = 15f;
			// After 0.2 s, FillIn with the negative capacity pours out the full content.
			InvokeHelper.Invoke(FillIn, -Capacity, 0.2f);

			var collector = SessionAssistant.logic;
			var data = new CollectItemData 
			{ 
				id = (int)CollectItemId.Energotank,
				item = transform,
				bornPos = transform.position,
				objGenerator = () => 
					MonoSingleton<PoolManager>.Instance.FlyEnergy_Pool.GetObject()
						.Spawn(null, Vector3.down*50f).gameObject 
			};

			collector.Collect(data);
		}

		private void OnProccesing(LiquidBottle bottle)
		{
			// The fill is passed as a fraction; for example, progress 3 with capacity 6 gives 0.5.
			SetFilled(bottle.FillingProgress / bottle.Capacity);
		}

		private void OnEmptied(LiquidBottle bottle)
		{
			// With colors {2,4}, the first emptying moves the index from 0 to 1 and shows color 4.
			// The second makes it 2, equal to the length, and starts destruction.
			if (++_targetColorIndex < _colorEnumeration.Length)
			{
				bottle.ProccesSpeed = 5f;
				SetLiquidSkin(_targetColorIndex);
				// Reserving the negative of the current reservation cancels it before the new
				// color starts.
				ReserveCapacity(-ReservedCapacity);
			}
			else
			{
				StartCoroutine(DestroyRoutine());
			}
		}

		void SetFilled(float value)
		{
			luquidRenderer.material.SetFloat(_filledParamName, value);

			// lowerY is the sprite's bottom edge, measured from the renderer's local y. For height
			// 1 at y 0 and value 0.5, lowerY is -0.5 and topY is 0; the surface sprite sits 0.015
			// below that and is scaled by the curve.
			var lowerY = luquidRenderer.transform.localPosition.y - luquidRenderer.sprite.bounds.size.y * .5f;
			var topY = lowerY + luquidRenderer.sprite.bounds.size.y * value;

			luquidTopRenderer.transform.localPosition = new Vector3(luquidTopRenderer.transform.localPosition.x, topY - 0.015f);
			luquidTopRenderer.transform.localScale = Vector3.one * luquidScaleCurve.Evaluate(value);
		}

		void SetLiquidSkin(int index)
		{
			// TargetColor indexes all three sprite arrays, so each array needs an entry for every
			// color id in the enumeration.
			TargetColor = _colorEnumeration[index];
			targetChipRenderer.sprite = targetEnumeration[TargetColor];
			luquidRenderer.sprite = liquidEnumeration[TargetColor];
			luquidTopRenderer.sprite = liquidTopEnumeration[TargetColor];
		}

		IEnumerator DestroyRoutine()
		{
			MonoSingleton<AudioAssistant>.Instance.Shot("BlockCrush");
			bottleImpl.OnFilled -= OnFilled;
			bottleImpl.OnProccesing -= OnProccesing;
			bottleImpl.OnEmptied -= OnEmptied;

			_animation.Play("Destroy");

			// The slot is freed only after the Destroy animation stops playing.
			yield return new WaitWhile(() => _animation.isPlaying);

			// Clears the block grid entry, then turns gravity back on and recomputes it so chips
			// can fall into the slot, then detaches the bottle before destroying it.
			MonoSingleton<FieldAssistant>.Instance.field.blocks[slot.x, slot.y] = 0;
			slot.gravity = true;
			SlotGravity.Reshading();
			slot.SetBlock(null);
			destroyed = true;
			slot.SetColorBottle(null);
			Destroy(gameObject);
		}
	}
}
