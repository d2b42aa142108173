/*
 * Holds per-hole settings and stays in the field item cache from Awake until OnDestroy.
 */
namespace Match3Engine
{
    public class LizardHole : Immovable
    {
        public bool plus;
        public int color;
        public bool random;
        public int firstColor = -1;

        private void Awake()
        {
            FieldAssistant.Instance.CacheItem(this);
        }

        private void OnDestroy()
        {
            if (FieldAssistant.HasInstance) FieldAssistant.Instance.RemoveCachedItem(this);
        }

        public override void Initialize()
        {
            
        }

        /// <summary>
        /// Returns the chip in the slot the hole belongs to.
        /// </summary>
        public Chip GetChip()
        {
            return slot.GetChip();
        }
    }
}
