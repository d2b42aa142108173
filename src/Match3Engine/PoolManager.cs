using System;
using UnityEngine;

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

        public void InitPools() { throw new NotImplementedException("The start, and a level's board is built"); }
        public void Precache() { throw new NotImplementedException("The start, and a level's board is built"); }
        public void ClearPools() { throw new NotImplementedException("The start, and a level's board is built"); }
    }

    /// <summary>A pool of one effect: GetObject hands out a free one.</summary>
    [Serializable]
    public class EffectPool
    {
        public EffectBase GetObject() { throw new NotImplementedException("The start, and a level's board is built"); }
    }

    /// <summary>A pooled visual effect or flyer.</summary>
    public class EffectBase : MonoBehaviour, IUnityPoolable
    {
        public Action DespawnAction { get; set; }

        public EffectBase Spawn(Transform parent, Vector3 pos) { throw new NotImplementedException("The start, and a level's board is built"); }
        public EffectBase Spawn(Transform parent, Vector3 from, Vector3 to) { throw new NotImplementedException("The start, and a level's board is built"); }
        public float GetActualDuration() { throw new NotImplementedException("The start, and a level's board is built"); }
        public void Despawn() { throw new NotImplementedException("The start, and a level's board is built"); }
        public void FadeOut() { throw new NotImplementedException("The start, and a level's board is built"); }
        public void OnPoolEnter() { }
        public void OnPoolExit() { }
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

    /// <summary>Flies its object to a point and calls back at the end.</summary>
    public class FlyAnimation : MonoBehaviour
    {
        public float FlyTo(Vector3 target, float scale, float time, Action onDone = null) { throw new NotImplementedException("Playing moves"); }
    }
}
