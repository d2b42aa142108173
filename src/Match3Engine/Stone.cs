/*
 * A block with several levels that loses one level per explosion or nearby match and is destroyed
 * at level 0, giving its slot gravity back.
 */
using UnityEngine;

namespace Match3Engine
{
	public class Stone : Block
	{
        public Stone() { }
        
        public override bool ProcessExplodeIn() { TryCrush(); return true; }
        /// <summary>
        /// Nearby matches crush the stone only at level 1 or below. Above that they return false
        /// and leave it intact.
        /// </summary>
        public override bool ProcessMatchNear(int nearId) { if (level > 1) return false; TryCrush(); return true; }

		public override void TryCrush(bool force = false)
		{
            if (level <= 0)
                return;
            // At most one level is lost per event count unless forced, so a single event cannot
            // crush several levels.
            if (_birth == SessionAssistant.Instance.EventCount && !force)
                return; 
            _birth = SessionAssistant.Instance.EventCount;
            PoolManager.Instance.StoneCrushEffect_Pool.GetObject().Spawn(null, this.transform.position);

			AudioAssistant.Instance.Shot("BlockCrush");
			level--;
			FieldAssistant.Instance.field.blocks[slot.x, slot.y] = level;
			if (level == 0)
			{
				slot.gravity = true;
				SlotGravity.Reshading();
				Animation anim = GetComponent<Animation>();
				anim.Play("Destroy");
				Object.Destroy(this.gameObject, anim.GetClip("Destroy").length);
			}
			else
			{
                // Shows the sprite for the new level: a level 3 stone crushed to 2 shows
                // sprites[1]. If the array is too short, the sprite stays unchanged.
                if (level-1 < sprites.Length)
    				_sr.sprite = sprites[level - 1];
			}
		}


	}
}
