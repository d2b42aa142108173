using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Match3Engine
{
    /// <summary>The pools of effects and flyers the board spawns.</summary>
    public class PoolManager : MonoSingleton<PoolManager>
    {
        public EffectPool FlyCoin_Pool, FlyEnergy_Pool, BombAppearEffect_Pool, BombCollect_Pool, RainbowMixCrushEffect_Pool;
        public EffectPool HammerBoosterEffect_Pool, HammerBoosterCrushEffect_Pool, RainbowChipsDefeatEffect_Pool, RainbowLightning_Pool, RainbowCrushEffect_Pool;
        public EffectPool BlockCrushEffect_Pool, GroundCoin_Pool, FlyLadybug_Pool, ColorBoxCrushEffect_Pool, FlyToy_Pool, LockCrushEffect_Pool, FlyParticle_Pool;
        public EffectPool HoneyCrushEffect_Pool, FlyHoney_Pool, StoneCrushEffect_Pool, IceCrushEffect_Pool, SoilCrushEffect_Pool, CollectRollerChip_Pool;
        public EffectPool[] BerryCrushEffect_Pools, CollectLizard_Pools, BombCrushEffect_Pools, BombBlotEffect_Pools, GrassCrushEffect_Pools;

        /// <summary>How many pools an array of pools holds: one per chip colour or bomb radius.</summary>
        private const int PoolsInArray = 7;

        private readonly Dictionary<string, Stack<ChipBehaviour>> _chips = new Dictionary<string, Stack<ChipBehaviour>>();

        /// <summary>Makes every effect pool, each named after its field.</summary>
        public void InitPools()
        {
            foreach (var f in GetType().GetFields())
            {
                if (f.FieldType == typeof(EffectPool))
                    f.SetValue(this, new EffectPool(f.Name.Replace("_Pool", ""), transform));
                else if (f.FieldType == typeof(EffectPool[]))
                    f.SetValue(this, Enumerable.Range(0, PoolsInArray)
                        .Select(i => new EffectPool(f.Name.Replace("_Pools", "") + i, transform)).ToArray());
            }
        }

        /// <summary>Loads the chips' views ahead of the first chip.</summary>
        public void Precache()
        {
            foreach (var view in ChipViews)
                Resources.Load<GameObject>("Chips/" + view);
        }

        /// <summary>The chip views the board is made of.</summary>
        private static readonly string[] ChipViews = { "Berry" };

        protected override void Init()
        {
            base.Init();
            InitPools();
        }

        /// <summary>Drops every pooled chip and effect.</summary>
        public void ClearPools()
        {
            foreach (Transform child in transform)
                Destroy(child.gameObject);
            _chips.Clear();
            InitPools();
        }

        /// <summary>A chip made from its view Chips/&lt;view&gt;, taken from the pool when one is free.</summary>
        public ChipBehaviour GetChip(string view)
        {
            Stack<ChipBehaviour> stack;
            if (!_chips.TryGetValue(view, out stack))
                _chips[view] = stack = new Stack<ChipBehaviour>();
            ChipBehaviour chip = null;
            while (stack.Count > 0 && !chip)
                chip = stack.Pop();
            if (!chip)
            {
                chip = Instantiate(Resources.Load<GameObject>("Chips/" + view)).GetComponent<ChipBehaviour>();
                chip.DespawnAction = () => Return(view, chip);
            }
            chip.gameObject.SetActive(true);
            chip.OnPoolExit();
            return chip;
        }

        private void Return(string view, ChipBehaviour chip)
        {
            if (!chip || !chip.gameObject.activeSelf)
                return;
            chip.OnPoolEnter();
            chip.transform.SetParent(transform, false);
            chip.gameObject.SetActive(false);
            Stack<ChipBehaviour> stack;
            if (_chips.TryGetValue(view, out stack))
                stack.Push(chip);
        }
    }

    /// <summary>
    /// A pool of one effect: GetObject hands out a free one, made from its view Effects/&lt;name&gt; or, where
    /// the art has no view, blank.
    /// </summary>
    public class EffectPool
    {
        private readonly string _name;
        private readonly Transform _root;
        private readonly Stack<EffectBase> _free = new Stack<EffectBase>();

        public EffectPool(string name, Transform root)
        {
            _name = name;
            _root = root;
        }

        public EffectBase GetObject()
        {
            EffectBase effect = null;
            while (_free.Count > 0 && !effect)
                effect = _free.Pop();
            if (!effect)
            {
                var view = Resources.Load<GameObject>("Effects/" + _name);
                if (view != null)
                    effect = Object.Instantiate(view, _root, false).GetComponent<EffectBase>();
                else
                {
                    var go = new GameObject(_name);
                    go.transform.SetParent(_root, false);
                    go.AddComponent<SpriteRenderer>();
                    go.AddComponent<FlyAnimation>();
                    effect = go.AddComponent<EffectBase>();
                }
                effect.DespawnAction = () => Return(effect);
                effect.gameObject.SetActive(false);
            }
            return effect;
        }

        private void Return(EffectBase effect)
        {
            if (!effect || !effect.gameObject.activeSelf)
                return;
            effect.OnPoolEnter();
            effect.transform.SetParent(_root, false);
            effect.gameObject.SetActive(false);
            _free.Push(effect);
        }
    }

    /// <summary>A pooled visual effect or flyer. Spawned, it plays for its duration and goes back to its pool.</summary>
    public class EffectBase : MonoBehaviour, IUnityPoolable
    {
        public float duration = 1f;

        public Action DespawnAction { get; set; }

        public EffectBase Spawn(Transform parent, Vector3 pos)
        {
            gameObject.SetActive(true);
            transform.SetParent(parent, false);
            transform.position = pos;
            OnPoolExit();
            Invoke("Despawn", GetActualDuration());
            return this;
        }

        /// <summary>An effect drawn from one point to another, such as a lightning.</summary>
        public EffectBase Spawn(Transform parent, Vector3 from, Vector3 to)
        {
            Spawn(parent, (from + to) / 2f);
            var d = to - from;
            transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg, Vector3.forward);
            transform.localScale = new Vector3(d.magnitude, 1, 1);
            return this;
        }

        public float GetActualDuration()
        {
            return duration;
        }

        public void Despawn()
        {
            CancelInvoke("Despawn");
            if (DespawnAction != null)
                DespawnAction();
            else
                Destroy(gameObject);
        }

        public void FadeOut()
        {
            var sr = GetComponent<SpriteRenderer>();
            if (sr)
                sr.color = Constants.TRANSPARENT_COLOR;
            Invoke("Despawn", 0.2f);
        }

        public void OnPoolEnter()
        {
            CancelInvoke();
        }

        public void OnPoolExit()
        {
            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.identity;
        }
    }

    /// <summary>Something that lives in a pool and goes back to it when despawned.</summary>
    public interface IUnityPoolable
    {
        GameObject gameObject { get; }
        Action DespawnAction { get; set; }
        void OnPoolEnter();
        void OnPoolExit();
        void Despawn();
    }

    /// <summary>An effect that takes the colour of the chip that made it.</summary>
    public interface IPainter
    {
        void SetColor(int color);
    }

    /// <summary>Paints its effect in the colour of a chip.</summary>
    public class EffectPainter : MonoBehaviour, IPainter
    {
        public int Color { get; private set; }

        public void SetColor(int color)
        {
            Color = color;
        }
    }

    /// <summary>Flies its object to a point and calls back at the end.</summary>
    public class FlyAnimation : MonoBehaviour
    {
        /// <summary>Flies to the target in the given time, ending at the given scale; returns the time.</summary>
        public float FlyTo(Vector3 target, float scale, float time, Action onDone = null)
        {
            transform.DOMove(target, time).OnComplete(() =>
            {
                transform.localScale = Vector3.one * scale;
                if (onDone != null)
                    onDone();
            });
            return time;
        }
    }
}
