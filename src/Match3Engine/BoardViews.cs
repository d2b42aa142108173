using System;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>A tile whose outline follows which of its sides are open.</summary>
    public class BorderedTile : MonoBehaviour
    {
        public readonly Dictionary<Side, bool> Env = new Dictionary<Side, bool>();

        public void UpdateState(bool force = false)
        {
        }
    }

    /// <summary>The chain drawn over a locked item: it shows the power left and cracks on a hit.</summary>
    public class Locker : MonoBehaviour
    {
        public int Power { get; private set; }

        public void SetPower(int power)
        {
            Power = power;
        }

        public void Crush()
        {
            Power = Math.Max(0, Power - 1);
        }
    }

    /// <summary>Named groups of sprites: the frames of an animation, or the looks of a colour.</summary>
    public class SpriteCollection : ScriptableObject
    {
        [Serializable]
        public class SpriteGroup
        {
            public string name;
            public Sprite[] sprites = new Sprite[0];
        }

        public List<SpriteGroup> groups = new List<SpriteGroup>();

        /// <summary>The group of the name; a blank one-frame group where the art has none.</summary>
        public SpriteGroup GetSpriteGroup(string name)
        {
            return groups.Find(g => g.name == name) ?? new SpriteGroup { name = name, sprites = new[] { new Sprite { name = name } } };
        }

        public SpriteGroup GetSpriteGroup(int index)
        {
            return index >= 0 && index < groups.Count ? groups[index] : GetSpriteGroup(index.ToString());
        }
    }

    /// <summary>A picture drawn only over the marked cells of a grid.</summary>
    public class SpriteGridMesh : MonoBehaviour
    {
        public bool[,] CellMap;

        public Sprite Sprite { get; private set; }

        /// <summary>Builds the mesh of the marked cells; nothing is drawn here.</summary>
        public void CreateMesh()
        {
        }

        /// <summary>Where the cell is from the picture's corner, in world units.</summary>
        public Vector2 GetOffsetInUnits(int x, int y)
        {
            float unit = MonoSingleton<FieldAssistant>.Instance.slotOffset;
            return new Vector2(-x * unit, -y * unit);
        }

        public void SetSprite(Sprite sprite)
        {
            Sprite = sprite;
        }
    }

    public struct Point
    {
        public int X, Y;

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>A conveyor under a slot that moves its chip on.</summary>
    public class Transporter : MonoBehaviour
    {
    }

    /// <summary>Water under a slot: lizards can't be born over it.</summary>
    public class Water : MonoBehaviour
    {
    }

    /// <summary>The clips of a chip, set in the editor.</summary>
    [Serializable]
    public class ChipAnimations
    {
        [Serializable]
        public class AnimationItem
        {
            public string hash;
            public AnimationClip clip;
        }

        public AnimationClip AppearAnimation, DestroyAnimation, IdleAnimation, FallAnimation, FadeInAnimation, FadeOutAnimation;
        public AnimationClip BumpDownAnimation, HintAnimation, LockedAnimation, DefeatAnimation;
        public List<AnimationItem> Animations = new List<AnimationItem>();
    }
}
