/*
 * For each direction in Utils.DirMap, marks the tile's side as an edge when no slot exists at the
 * neighbouring coordinate, then refreshes the tile.
 */
using UnityEngine;

namespace Match3Engine
{
	public class FieldBorder : MonoBehaviour
	{
		public Slot slot;

		BorderedTile _tile;

		void Awake()
		{
			_tile = GetComponent<BorderedTile>();
		}

		void OnDestroy()
		{
		}

		public void Initialize()
		{
			DetectBorders();
		}

		void DetectBorders()
		{
			if (slot == null) return;
			foreach (var e in Utils.DirMap)
			{
				var dir = e.Value;
				_tile.Env[e.Key] = FieldAssistant.Instance.GetSlot(slot.x + dir[0], slot.y + dir[1]) == null;
			}
			_tile.UpdateState(true);
		}
	}
}
