/*
 * Shovel is a collectible board chip listed in FieldAssistant's allShovels while it is out of the
 * pool, and it tags its chip with the chipType "Nut". When it is cleared, it tries the session
 * logic's Collect first and despawns at once if that accepts it. Otherwise it plays its Destroy
 * animation and a crush sound, leaves its slot after 0.1 s and despawns once the animation stops.
 * Unlike Nut, it spawns no crush effect.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
    public class Shovel : ChipBehaviour
    {
        public SpriteRenderer Sr;
        public Sprite[] sprites;
        public int LockPower;

        private Chip _chip;

        private void Awake()
        {
            // Uses the first child SpriteRenderer when none was assigned.
            if (!Sr) Sr = GetComponentInChildren<SpriteRenderer>();
            _chip = GetComponent<Chip>();
            _chip.chipType = "Nut";
        }

        private void OnDestroy()
        {
            matching = false;
            MonoSingleton<FieldAssistant>.Instance.allShovels.Remove(this);
        }

        public override void OnPoolEnter()
        {
            base.OnPoolEnter();
            matching = false;
            _chip.StopAnimation();
            MonoSingleton<FieldAssistant>.Instance.allShovels.Remove(this);
        }

        public override void OnPoolExit()
        {
            base.OnPoolExit();
            // Undoes any offset or scale left by an earlier Destroy animation. The chip is then
            // left friable and locked against matching and replacement.
            _chip.artRoot.transform.localPosition = Vector3.zero;
            _chip.artRoot.transform.localScale = Vector3.one;
            _chip.PlayAnimation("FadeIn");
            _chip.friable = true;
            _chip.lockMatch = true;
            _chip.lockReplace = true;
            MonoSingleton<FieldAssistant>.Instance.allShovels.Add(this);
        }

        public override Chip GetChip()
        {
            return _chip;
        }

        private void ClearChipFunction()
        {
            // Clearing lockDestroy lets the routine pass its lockDestroy check.
            _chip.lockDestroy = false;
            StartCoroutine(DestroyChipFunction());
        }

        private IEnumerator DestroyChipFunction()
        {
            if (_chip.lockDestroy)
            {
                // A still-locked chip cancels the attempt by resetting destroing.
                _chip.destroing = false;
            }
            else
            {
                matching = true;

                var data = new CollectItemData();
                data.id = _chip.id;
                data.item = transform;
                data.bornPos = transform.position;
                // Collect returning true hands the item to the logic, so no crush animation plays.
                if (SessionAssistant.logic.Collect(data))
                {
                    matching = false;
                    _chip.ParentRemove();
                    Despawn();
                    yield break;
                }
                
                yield return StartCoroutine(DestroyChipNowRoutine());
            }
        }

        private IEnumerator DestroyChipNowRoutine()
        {
            var anim = GetComponent<Animation>();
            _chip.PlayAnimation("Destroy");
            MonoSingleton<AudioAssistant>.Instance.Shot("ChipCrush");

            // The slot is freed 0.1 s in, and Despawn waits until the Animation component stops
            // playing.
            yield return new WaitForSeconds(0.1f);
            matching = false;
            _chip.ParentRemove();

            yield return new WaitWhile(() => anim.isPlaying);
            Despawn();
        }
    }
}
