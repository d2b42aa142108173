/*
 * Photo goal drawn over a group of slots. The sprite grid's cell map is filled from slot
 * coordinates taken relative to the rectangle's minimum corner plus an offset, and then the mesh
 * is built. The grid is placed from the first slot, while the photo root sits at the slots' mean
 * position. Crush explodes each covered slot and clears its photo grid cell. SetOffset and SetRect
 * must be called before Initialize, and Slots must not be empty.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
    public class Photo : MonoBehaviour
    {
        public string PhotoId;
        public SpriteGridMesh SpriteGrid;
        public List<Slot> Slots;

        private int _offsetX;
        private int _offsetY;
        private Point _minSlotPoint;
        
        private void Awake()
        {
            FieldAssistant.Instance.CacheItem(this);
        }

        private void OnDestroy()
        {
            if (FieldAssistant.HasInstance) FieldAssistant.Instance.RemoveCachedItem(this);
        }
        
        public void Initialize()
        {
            int capX = SpriteGrid.CellMap.GetLength(0);
            int capY = SpriteGrid.CellMap.GetLength(1);
            foreach (Slot slot in Slots)
            {
                // For example, min (2, 3), offset (1, 0) and slot (4, 5) map to cell (3, 2).
                int mapX = slot.x - _minSlotPoint.X + _offsetX;
                int mapY = slot.y - _minSlotPoint.Y + _offsetY;
                // Cells past the map's size are logged and skipped instead of written.
                if (capX > mapX && capY > mapY)
                {
                    SpriteGrid.CellMap[mapX, mapY] = true;
                }
                else
                {
                    AppUtils.LogToUnityServerWithLevel($"[Photo.Initialize] Out of range! cell:{mapX}x{mapY} map:{capX}x{capY}");
                }
            }
            SpriteGrid.CreateMesh();
            Slot first = Slots[0];
            // Grid placement comes from the first slot's mapped cell, independent of the mean
            // position below.
            Vector2 offset = SpriteGrid.GetOffsetInUnits(first.x - _minSlotPoint.X + _offsetX, first.y - _minSlotPoint.Y + _offsetY);
            Vector3 newPos = first.transform.position + new Vector3(offset.x, offset.y, 0);
            Vector3 meanPos = Vector3.zero;
            foreach (Slot slot in Slots)
            {
                meanPos += slot.transform.position;
            }
            meanPos /= Slots.Count;
            transform.position = meanPos;
            // Parented to the first slot so it moves with it.
            transform.SetParent(first.transform);
            SpriteGrid.transform.position = newPos;
        }
        
        public void SetOffset(int x, int y)
        {
            _offsetX = x;
            _offsetY = y;
        }

        public void SetSprite(Sprite sprite)
        {
            SpriteGrid.SetSprite(sprite);
        }

        /// <summary>
        /// Only the minimum corner is stored; it serves as the origin for mapping slots to cells.
        /// </summary>
        public void SetRect(Point min, Point max)
        {
            _minSlotPoint = min;
        }

        public void Crush(bool destroy)
        {
            var field = FieldAssistant.Instance.field;
            try
            {
                foreach (Slot slot in Slots)
                {
                    slot.ProcessExplode();
                    field.photo[slot.x, slot.y] = 0;
                }
            }
            catch (System.Exception ex)
            {
                var width = field.photo.GetLength(0);
                var height = field.photo.GetLength(1);
                foreach (Slot slot in Slots)
                {
                    if (slot.x >= width || slot.y >= height)
                    {
                        AppUtils.LogToUnityServerWithLevel($"[Photo.Crush] Out of field slot: {slot.x}x{slot.y} fieldSize:{width}x{height}");
                    }
                }
                if (ResourceManager.GetGeneralSettings().DebugMode)
                {
                    Debug.Log(ex);
                }
            }

            // Destruction is optional, so the caller decides whether the photo object stays after
            // crushing.
            if (destroy) Destroy(gameObject);
        }
    }
}
