using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>Plays the moves of chips: swaps, collapses into specials, flights and explosions.</summary>
    public class AnimationAssistant : MonoSingleton<AnimationAssistant>
    {
        public float swapDuration = 0.2f;
        public float collapseDuration = 0.2f;

        /// <summary>Lets the next swap go through without a match.</summary>
        [NonSerialized] public bool forceSwap;

        /// <summary>
        /// A player's swap of two neighbours. It plays when a match follows, two specials combine, a rainbow
        /// fires at its partner, a bomb is moved, or forceSwap lets it; it then spends a move. Otherwise the
        /// chips swap back and nothing is spent.
        /// </summary>
        public void SwapTwoItem(Chip a, Chip b, Side side)
        {
            if (!a || !b || !a.parentSlot || !b.parentSlot)
                return;
            var sa = a.parentSlot.slot;
            var sb = b.parentSlot.slot;
            bool special = a.powerup != Chip.PowerupType.None || b.powerup != Chip.PowerupType.None;
            if (!MonoSingleton<FieldAssistant>.Instance.CanMakeSwap(sa.x, sa.y, sb.x, sb.y, special))
                return;
            StartCoroutine(SwapRoutine(a, b, sa, sb));
        }

        private IEnumerator SwapRoutine(Chip a, Chip b, Slot sa, Slot sb)
        {
            var session = MonoSingleton<SessionAssistant>.Instance;
            session.Animate(1);
            yield return StartCoroutine(Move(a, b, sa, sb));
            b.movementID = session.GetMovementID();
            a.movementID = session.GetMovementID();

            bool played, spent = false;
            var boosts = MonoSingleton<BoostManager>.Instance;
            if (boosts.CanMixPowerups(a, b))
                played = boosts.MixPowerups(a, b);
            else if (a.powerup == Chip.PowerupType.Rainbow || b.powerup == Chip.PowerupType.Rainbow)
            {
                var rainbow = a.powerup == Chip.PowerupType.Rainbow ? a : b;
                session.EventCount++;
                rainbow.lockDestroy = false;
                rainbow.GetComponent<Rainbow>().ActivateForChip(rainbow == a ? b : a);
                played = rainbow.destroing;
                if (!played)
                    rainbow.lockDestroy = true;
            }
            else
            {
                var solutionA = sb.GetComponent<SlotForChip>().MatchAnaliz();
                var solutionB = sa.GetComponent<SlotForChip>().MatchAnaliz();
                bool bomb = a.powerup == Chip.PowerupType.Bomb || b.powerup == Chip.PowerupType.Bomb;
                played = spent = solutionA != null || solutionB != null || bomb || forceSwap;
                // The move is spent before its matches, so a move that wins the level counts as spent when it is won.
                if (spent)
                    session.MovesCount--;
                if (solutionA != null)
                    session.MatchSolution(solutionA);
                if (solutionB != null)
                    session.MatchSolution(solutionB);
                if (played && solutionA == null && solutionB == null)
                    session.EventCount++;
                foreach (var chip in new[] { a, b })
                    if (chip.powerup == Chip.PowerupType.Bomb && chip.parentSlot)
                        chip.DestroyChip();
            }

            if (!played)
                yield return StartCoroutine(Move(a, b, sb, sa));
            else if (!spent)
                session.MovesCount--;
            session.Animate(-1);
        }

        /// <summary>Moves a from its slot to the other and b back, binding each to its new slot.</summary>
        private IEnumerator Move(Chip a, Chip b, Slot from, Slot to)
        {
            a.swapping = b.swapping = a.swappingAnim = b.swappingAnim = true;
            to.SetChip(a);
            from.SetChip(b);
            a.transform.DOMove(to.transform.position, swapDuration);
            b.transform.DOMove(from.transform.position, swapDuration);
            yield return new WaitForSeconds(swapDuration);
            a.swapping = b.swapping = a.swappingAnim = b.swappingAnim = false;
        }

        /// <summary>
        /// A run of four or more: its chips fly into the cell at x, y and a bomb of the kind's radius is born there.
        /// </summary>
        public void CollapseChipsToBomb(int bombKind, int x, int y, List<Chip> bonusChips, List<Chip> matchChips, SessionAssistant.Solution solution)
        {
            StartCoroutine(CollapseRoutine(Mathf.Min(bombKind, 4), x, y, bonusChips, matchChips, solution));
        }

        /// <summary>The bonus chips fly into the bomb; each chip of the run is matched in its slot with the run's solution.</summary>
        private IEnumerator CollapseRoutine(int radius, int x, int y, List<Chip> bonusChips, List<Chip> chips, SessionAssistant.Solution solution)
        {
            var session = MonoSingleton<SessionAssistant>.Instance;
            var target = MonoSingleton<FieldAssistant>.Instance.GetSlot(x, y);
            session.Animate(1);
            target.waitChip = true;
            foreach (var chip in chips)
            {
                if (bonusChips.Contains(chip))
                {
                    chip.collapseToPowerup = true;
                    chip.transform.DOMove(target.transform.position, collapseDuration);
                }
                chip.parentSlot.slot.ProcessMatch(true, true, solution);
            }
            yield return new WaitForSeconds(collapseDuration);
            var bomb = MonoSingleton<FieldAssistant>.Instance.GetNewBombByRadius(x, y, target.transform.position, 21 + radius);
            if (target.GetChip())
                target.GetChip().HideChip();
            target.SetChip(bomb);
            target.waitChip = false;
            MonoSingleton<AudioAssistant>.Instance.Shot("CreateBomb");
            session.Animate(-1);
        }

        /// <summary>The chips of a shuffle change slots at once; they are moved after.</summary>
        public void SwapTwoItemNowForShuffle(Chip a, Chip b)
        {
            var sa = a.parentSlot;
            var sb = b.parentSlot;
            sb.SetChip(a);
            sa.SetChip(b);
        }

        public void MoveItemNowForShuffle(Chip chip, SlotForChip target)
        {
            target.SetChip(chip);
        }

        /// <summary>The shake of an explosion: visual only, nothing is drawn here.</summary>
        public void Explode(Vector3 center, float radius, float force, float time)
        {
        }

        /// <summary>The meter's rainbow flies out along dir and onto its slot; returns the flight's time.</summary>
        public float NewRainbowFlyTo(Transform item, Vector3 target, Vector3 dir, float scaleFrom, float scaleTo, float time, float outPart, int order)
        {
            var turn = item.position + dir;
            item.DOMove(turn, time * (1 - outPart)).OnComplete(() => item.DOMove(target, time * outPart));
            return time;
        }
        /// <summary>An element thrown from a box flies out along the offset and onto its target; returns the flight's time.</summary>
        public float CollectElemFlyTo(Transform item, Vector3 target, Vector3 offset, float delay, float outTime, float flyTime, float scale, bool punch = true, float speed = 1f)
        {
            var turn = item.position + offset;
            item.DOMove(turn, outTime).SetDelay(delay).OnComplete(() => item.DOMove(target, flyTime));
            return delay + outTime + flyTime;
        }
    }
}
