using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>The camera over the board; it shows and hides the board.</summary>
    public class FieldCamera : MonoSingleton<FieldCamera>
    {
        public new Camera camera;

        public bool IsFieldHided { get { throw new System.NotImplementedException("The start, and a level's board is built"); } }
        public bool IsFieldShown { get { throw new System.NotImplementedException("The start, and a level's board is built"); } }

        public static Vector3 WorldToScreenPoint(Vector3 world) { throw new System.NotImplementedException("Playing moves"); }
        public bool IsFieldMoving() { throw new System.NotImplementedException("The start, and a level's board is built"); }
        public void ShowField() { throw new System.NotImplementedException("The start, and a level's board is built"); }
        public void HideField() { throw new System.NotImplementedException("The start, and a level's board is built"); }
        public IEnumerator HideFieldRoutine() { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
    }
}
