/*
 * Drives a berry chip through its pool life and destruction. Leaving the pool resets the art root,
 * plays FadeIn and adds the berry to the field's berry list, while entering the pool stops tweens
 * and animation and removes it from that list. ClearChipFunction starts DestroyChipFunction. That
 * routine first offers the berry to the level logic as a collectable, and if it is not taken,
 * plays either a fade or a crush ending. The inherited matching flag stays raised during
 * destruction and drops just before the chip leaves its parent.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
    public sealed class Berry : ChipBehaviour
    {
        public SpriteRenderer Sr;
        public Sprite[] sprites;
        private Chip _chip;

        private void Awake()
        {
            // An assigned renderer is kept; child objects are searched only when none is set.
            if(!Sr)Sr = GetComponentInChildren<SpriteRenderer>();
            _chip = GetComponent<Chip>();
            _chip.chipType = "Berry";
        }

        public override void OnPoolEnter()
        {
            base.OnPoolEnter();

            matching = false;
            Sr.DOKill();
            _chip.StopAnimation();
            MonoSingleton<FieldAssistant>.Instance.allBerries.Remove(this);
        }

        public override void OnPoolExit()
        {
            // Any exception here is caught and logged, recording which of the chip, its art root,
            // its animation or the field singleton was null, so it does not leave this method.
            try
            {
                base.OnPoolExit();
                _chip.artRoot.transform.localPosition = Vector3.zero;
                _chip.artRoot.transform.localScale = Vector3.one;
                _chip.PlayAnimation("FadeIn");
                MonoSingleton<FieldAssistant>.Instance.allBerries.Add(this);
            }
            catch (System.Exception exception)
            {
                if (_chip == null)
                {
	                AppUtils.LogToUnityServerWithLevel($"[Berry.OnPoolExit] _chip == null");
                }
                else
                {
	                AppUtils.LogToUnityServerWithLevel($"[Berry.OnPoolExit] Nulls: _chip.artRoot:{_chip.artRoot == null} _chip.animation:{!_chip.HasAnimatoion} FieldAssistant.main:{MonoSingleton<FieldAssistant>.Instance == null}");
                }
                if (ResourceManager.GetGeneralSettings().DebugMode)
                    Debug.Log(exception);
            }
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
            // If the chip's destroy lock is set when the routine runs, it only clears the
            // destroing flag and ends.
            if (_chip.lockDestroy)
            {
                _chip.destroing = false;
                yield break;
            }

            matching = true;

            var collectLevelLogic = SessionAssistant.logic;
            {
                var data = new CollectItemData();
                data.id = _chip.id;
                data.item = transform;
                data.bornPos = transform.position;

                // A true result means the level logic took the berry as a collected item, so it
                // despawns at once with no animation or effect.
                if (collectLevelLogic.Collect(data))
                {
                    MonoSingleton<AudioAssistant>.Instance.Shot("ChipCrush");
                    _chip.collapseToPowerup = false;
                    matching = false;
                    _chip.ParentRemove();
                    Despawn();
                    yield break;
                }
            }


            // collapseToPowerup selects the short FadeOut ending instead of the Destroy animation
            // with its crush effect.
            if (_chip.collapseToPowerup)
            {
                yield return StartCoroutine(FadeChipRoutine());
            }
            else
            {
                yield return StartCoroutine(DestroyChipNowRoutine());
            }
        }

        private IEnumerator FadeChipRoutine()
        {

            _chip.PlayAnimation("FadeOut");
            yield return new WaitForSeconds(0.1f);
            matching = false;
            _chip.ParentRemove();
            // The despawn waits until the chip's animation has stopped playing.
            yield return new WaitWhile(() => _chip.AnimationIsPlaying);
            Despawn();

        }


        private IEnumerator DestroyChipNowRoutine()
        {

            _chip.PlayAnimation("Destroy");

            MonoSingleton<AudioAssistant>.Instance.Shot("ChipCrush");

            // Ids up to 5 spawn from the crush effect pool at their own index, and the Xmas nut id
            // uses the pool at its enum value, so id 3 spawns from pool 3. Any other id gets no
            // effect.
            if (_chip.id <= 5)
            {
                MonoSingleton<PoolManager>.Instance.BerryCrushEffect_Pools[_chip.id].GetObject().Spawn(null, transform.position);
            }
            else if (_chip.id == (int)ChipSet.ChipId.ChipIdXmas_Nut)
            {
                MonoSingleton<PoolManager>.Instance.BerryCrushEffect_Pools[(int)ChipSet.ChipId.ChipIdXmas_Nut].GetObject().Spawn(null, transform.position);
            }

            yield return new WaitForSeconds(0.1f);
            matching = false;
            _chip.ParentRemove();

            yield return new WaitWhile(() => _chip.AnimationIsPlaying);
            Despawn();

        }

    }
}
