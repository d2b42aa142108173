/*
 * Layered jelly under a slot that loses one layer per match, explosion or clear. It mirrors its
 * level into the field's jelly grid and removes itself after the destroy animation on the last
 * layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Jelly : Immovable
    {
        public Sprite[] sprites;
        public int level = 1;
        private SpriteRenderer sr;

        private void Awake()
        {
            sr = GetComponent<SpriteRenderer>();
            FieldAssistant.Instance.CacheItem(this);
        }

        private void OnDestroy()
        {
            if (FieldAssistant.HasInstance) FieldAssistant.Instance.RemoveCachedItem(this);
        }

        public override void Initialize()
        {
            // Level counts from 1, so level 2 uses sprites[1]; levels past the array keep the
            // current sprite.
            if(level - 1 < sprites.Length) sr.sprite = sprites[level - 1];
        }

        public bool ProcessMatchIn()
        {
            StartCoroutine(JellyCrush());
            return false;
        }

        public bool ProcessExplodeIn()
        {
            StartCoroutine(JellyCrush());
            // Returns whether the slot has a photo cell.
            return FieldAssistant.Instance.field.photo[slot.x, slot.y] > 0;
        }

        public bool ProcessClear()
        {
            // Forcing level 1 makes this single crush remove all layers.
            level = 1;
            StartCoroutine(JellyCrush());
            return false;
        }
        
        private IEnumerator JellyCrush()
        {
            // Uses one effect for the final layer and another for intermediate layers.
            int grassEffectIndex = (level == 1) ? 0 : 1;
            PoolManager.Instance.GrassCrushEffect_Pools[grassEffectIndex].GetObject().Spawn(null, transform.position);
            AudioAssistant.Instance.Shot("GrassCrush");
            if (level == 1)
            {
                Animation anim = GetComponent<Animation>();
                anim.Play("Destroy");
                yield return new WaitWhile(() => anim.isPlaying);
                // The grid cell is cleared only after the animation finishes.
                FieldAssistant.Instance.field.jellies[slot.x, slot.y] = 0;
                Destroy(gameObject);
            }
            else
            {
                level--;
                sr.sprite = sprites[level - 1];
                FieldAssistant.Instance.field.jellies[slot.x, slot.y] = level;
            }
        }
    }
}
