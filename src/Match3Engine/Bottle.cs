/*
 * A block that, at most once per event, plays a damage animation on each crush and sends a Ladybug
 * item to the level logic's Collect, with a pooled flying object as its visual. At level zero it
 * turns slot gravity back on and is destroyed.
 */
using UnityEngine;

namespace Match3Engine
{
	public class Bottle : Block
	{
		public string collectPrefabName;

		public override void Initialize()
		{
			slot.gravity = false;
			_birth = SessionAssistant.Instance.EventCount;
		}

		public override void TryCrush(bool force = false)
		{
			// There is no force override here, unlike Block.
			if(_birth == SessionAssistant.Instance.EventCount) return;
			_birth = SessionAssistant.Instance.EventCount;
            AudioAssistant.Instance.Shot("BlockCrush");
			_animation.Play("Damage");
			var logic = SessionAssistant.logic;
			CollectItemData item = new CollectItemData()
			                       {
				                       id = (int)CollectItemId.Ladybug,
				                       bornPos = transform.position, 
				                       punchDir = new Vector3(3f, 4f, 0f), 
				                       objGenerator = (() => PoolManager.Instance.FlyLadybug_Pool.GetObject().Spawn(null, Vector3.down * 100f).gameObject)
			                       };
			logic.Collect(item);
			level--;
			FieldAssistant.Instance.field.blocks[slot.x, slot.y] = level;
			if(level == 0)
			{
				slot.gravity = true;
				SlotGravity.Reshading();
				Destroy(gameObject);
			}
		}
	}
}
