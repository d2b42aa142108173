using System;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>Makes new chips at the top of its column when the slot below it is empty.</summary>
    public class SlotGenerator : MonoBehaviour
    {
        public static event Action<SlotGenerator> OnChipGenerated;
    }

    /// <summary>Works out again where chips fall after a slot's gravity changed.</summary>
    public static class SlotGravity
    {
        public static void Reshading() { throw new NotImplementedException("Playing moves"); }
    }
}
