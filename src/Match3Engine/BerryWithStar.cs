using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Berry variant that is cached in FieldAssistant while in use and is locked against
    /// replacement by default.
    /// </summary>
    public sealed class BerryWithStar : ChipBehaviour
    {
        public SpriteRenderer Sr;
        public Sprite[] sprites;
        private Chip _chip;

        private void Awake()
        {
            if (!Sr) Sr = GetComponentInChildren<SpriteRenderer>();
            _chip = GetComponent<Chip>();
            _chip.chipType = "BerryWS";
            _chip.lockReplace = true; // locked by default
        }

        /// <summary>
        /// The cache is also cleared on destroy so FieldAssistant holds no destroyed object.
        /// HasInstance guards the case where the field is already torn down.
        /// </summary>
        private void OnDestroy()
        {
            matching = false;
            // matching thing, because we need to cache chip and not to fall
            if (MonoSingleton<FieldAssistant>.HasInstance)
                MonoSingleton<FieldAssistant>.Instance.RemoveCachedItem(this);
        }

        public override void OnPoolEnter()
        {
            base.OnPoolEnter();
            matching = false;
            Sr.DOKill();
            _chip.StopAnimation();
            // matching thing, because we need to cache chip and not to fall
            MonoSingleton<FieldAssistant>.Instance.RemoveCachedItem(this);
        }

        public override void OnPoolExit()
        {
            base.OnPoolExit();

            _chip.artRoot.transform.localPosition = Vector3.zero;
            _chip.artRoot.transform.localScale = Vector3.one;
            _chip.PlayAnimation("FadeIn");

            // locked by default
            _chip.lockReplace = true;

            //matching thing, because we need to cache chip and not to fall
            MonoSingleton<FieldAssistant>.Instance.CacheItem(this);
        }

        public override Chip GetChip()
        {
            return _chip;
        }

        private void ClearChipFunction()
        {
            _chip.lockDestroy = false;
            StartCoroutine(DestroyChipFunction());
        }

        private IEnumerator DestroyChipFunction()
        {
            if (_chip.lockDestroy)
            {
                _chip.destroing = false;
                yield break;
            }

            // This variant never collapses into a powerup, so it always takes the plain destroy
            // path.
            _chip.collapseToPowerup = false;
            matching = true;

            var collectLevelLogic = SessionAssistant.logic;
            {
                var data = new CollectItemData();
                // The collect id is StarBerry in collect-all mode, otherwise 40 plus the chip id, so the
                // chip id picks the goal. For example, id 3 gives 43.
                data.id = BerryWithStarMiniLogic.CollectAllBerries ? (int)CollectItemId.StarBerry : 40 + _chip.id;
                data.item = transform;
                data.bornPos = transform.position;

                if (collectLevelLogic.Collect(data))
                {
                    MonoSingleton<AudioAssistant>.Instance.Shot("ChipCrush");
                    matching = false;
                    _chip.ParentRemove();
                    Despawn();
                    yield break;
                }
            }

            yield return StartCoroutine(DestroyChipNowRoutine());
        }

        private IEnumerator DestroyChipNowRoutine()
        {
            _chip.PlayAnimation("Destroy");

            MonoSingleton<AudioAssistant>.Instance.Shot("ChipCrush");

            // Only ids up to 5 have a crush effect here.
            if (_chip.id <= 5)
                MonoSingleton<PoolManager>.Instance.BerryCrushEffect_Pools[_chip.id].GetObject().Spawn(null, transform.position);

            yield return new WaitForSeconds(0.1f);
            matching = false;
            _chip.ParentRemove();

            yield return new WaitWhile(() => _chip.AnimationIsPlaying);
            Despawn();
        }
    }
}
