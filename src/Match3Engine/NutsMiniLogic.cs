/*
 * Keeps nut chips appearing until the field holds the level's maximum. When fewer nuts are present
 * and no request is pending, Update adds the nut id to ChipSet with the level's chance, if it is
 * absent, and subscribes to chip generation. After each generated chip, the handler checks the
 * count; at the maximum it removes the nut from ChipSet and unsubscribes, so the cycle restarts
 * once nuts fall below the maximum.
 */
using UnityEngine;
using Match3Level;

namespace Match3Engine
{
    public class NutsMiniLogic : LevelMiniLogic
    {
        int _bornChance;
        int _maxOnField;

        /// <summary>
        /// True from subscribing until the handler unsubscribes, so Update never adds the handler
        /// twice.
        /// </summary>
        bool _waitForGeneration;

        public override void Initialize(FieldData fd)
        {
            base.Initialize(fd);

            _complete = true;
            _bornChance = fd.nuts.chance;
            _maxOnField = fd.nuts.max;
        }

        public override void ResetAll()
        {
            base.ResetAll();

            _bornChance = 0;
            _maxOnField = 0;
        }

        /// <summary>
        /// Удаляем орешек из пула.
        /// </summary>
        void ChipGenerationHandler(SlotGenerator sg)
        {
            if (_waitForGeneration)
            {
                if (FieldAssistant.Instance.allNuts.Count >= _maxOnField)
                {
                    ChipSet.RemoveChip((int)ChipSet.ChipId.ChipIdXmas_Nut);

                    SlotGenerator.OnChipGenerated -= ChipGenerationHandler;
                    _waitForGeneration = false;
                }
            }
        }

        void Update()
        {
            if (FieldAssistant.Instance.allNuts.Count < _maxOnField && !_waitForGeneration)
            {
                _waitForGeneration = true;

                if (!ChipSet.HasChip((int)ChipSet.ChipId.ChipIdXmas_Nut))
                    ChipSet.AddExtraChip((int)ChipSet.ChipId.ChipIdXmas_Nut, _bornChance);

                SlotGenerator.OnChipGenerated += ChipGenerationHandler;
            }
        }

        void OnDestroy()
        {
            SlotGenerator.OnChipGenerated -= ChipGenerationHandler;
        }
    }
}
