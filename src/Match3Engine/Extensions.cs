using UnityEngine;

namespace Match3Engine
{
    public static class Extensions
    {
        /// <summary>The vector turned by the angle in degrees about z.</summary>
        public static Vector3 Rotate2DVec(this Vector3 v, float degrees)
        {
            float r = degrees * Mathf.Deg2Rad, cos = Mathf.Cos(r), sin = Mathf.Sin(r);
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }

        /// <summary>The rect the transform covers in world units.</summary>
        public static Rect GetWorldRect(this RectTransform rt, Vector3 canvasScale)
        {
            var size = new Vector2(rt.sizeDelta.x * canvasScale.x, rt.sizeDelta.y * canvasScale.y);
            var pos = rt.position;
            return new Rect(pos.x - size.x / 2, pos.y - size.y / 2, size.x, size.y);
        }
    }
}
