/*
 * Base for slot-bound field items with an id and required Initialize.
 */
using UnityEngine;

namespace Match3Engine
{
    public abstract class Immovable : MonoBehaviour
    {
        public Slot slot;
        public int id;

        public abstract void Initialize();
    }
}
