/*
 * Nut is a collectible board chip that stays in FieldAssistant's allNuts list for as long as it is
 * out of the pool. When it is cleared, it first offers itself to the session logic's Collect. If
 * Collect accepts it, the nut despawns at once. Otherwise it plays its Destroy animation and a
 * crush sound, leaves its slot 0.1 s later and despawns when the animation ends. The inherited
 * matching flag stays true for the whole destroy sequence.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
    public class Nut : ChipBehaviour
    {
        public SpriteRenderer Sr;
        public Sprite[] sprites;
        public int LockPower;

        private Chip _chip;

        private void Awake()
        {
            // Falls back to the first SpriteRenderer among the children when none was assigned.
            if (!Sr) Sr = GetComponentInChildren<SpriteRenderer>();
            _chip = GetComponent<Chip>();
            _chip.chipType = "Nut";
        }

        private void OnDestroy()
        {
            matching = false;
            // The HasInstance check keeps removal from reaching for a FieldAssistant that does not
            // exist at teardown.
            if (MonoSingleton<FieldAssistant>.HasInstance) MonoSingleton<FieldAssistant>.Instance.allNuts.Remove(this);
        }

        public override void OnPoolEnter()
        {
            base.OnPoolEnter();
            matching = false;
            _chip.StopAnimation();
            MonoSingleton<FieldAssistant>.Instance.allNuts.Remove(this);
        }

        public override void OnPoolExit()
        {
            base.OnPoolExit();
            // Resets the art root's offset and scale, which an earlier Destroy animation may have
            // changed, before FadeIn plays. The chip is then made friable and locked against
            // matching and replacement.
            _chip.artRoot.transform.localPosition = Vector3.zero;
            _chip.artRoot.transform.localScale = Vector3.one;
            _chip.PlayAnimation("FadeIn");
            _chip.friable = true;
            _chip.lockMatch = true;
            _chip.lockReplace = true;
            MonoSingleton<FieldAssistant>.Instance.allNuts.Add(this);
        }

        public override Chip GetChip()
        {
            return _chip;
        }

        private void ClearChipFunction()
        {
            // Lifts lockDestroy first so that the routine's lockDestroy check lets the destruction
            // proceed.
            _chip.lockDestroy = false;
            StartCoroutine(DestroyChipFunction());
        }

        private IEnumerator DestroyChipFunction()
        {
            if (_chip.lockDestroy)
            {
                // If lockDestroy is still set, the attempt is cancelled by clearing destroing, and
                // the nut stays on the board.
                _chip.destroing = false;
            }
            else
            {
                matching = true;

                var data = new CollectItemData();
                data.id = _chip.id;
                data.item = transform;
                data.bornPos = transform.position;
                // A true result from Collect means the logic took the item, so the nut skips its
                // own crush animation and despawns immediately.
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
            // Only the Xmas nut id spawns a crush effect, taken from the pool entry indexed by
            // that same id.
            if (_chip.id == (int)ChipSet.ChipId.ChipIdXmas_Nut)
                MonoSingleton<PoolManager>.Instance.BerryCrushEffect_Pools[(int)ChipSet.ChipId.ChipIdXmas_Nut].GetObject().Spawn(null, transform.position);

            // The slot is released 0.1 s into the Destroy animation, while the animation keeps
            // playing. Despawn waits until the Animation component reports it has stopped.
            yield return new WaitForSeconds(0.1f);
            matching = false;
            _chip.ParentRemove();

            yield return new WaitWhile(() => anim.isPlaying);
            Despawn();
        }
    }
}
