using System;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>An item collected on the board: its id, the object that flies to the goal and how.</summary>
    public class CollectItemData
    {
        public int id;
        public Transform item;
        public Vector3 bornPos;
        public Vector3 punchDir;
        public Func<GameObject> objGenerator;
        public bool simple = true;
        public bool manual;
    }
}
