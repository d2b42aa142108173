/*
 * A block that fills with liquid as power is added and, once full, sweeps along one row or column,
 * clearing the slots it passes before destroying itself. AddPower redraws the fill and calls
 * TryCrush. TryCrush's routine is gated by the session event count, so it runs at most once per
 * event and never in the event the roller was created in. While sweeping, the passed slots are
 * marked as waiting for chips and are released only after the movement tween ends. The roller's
 * own slot gets its gravity back at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Match3Engine
{
    public class Roller : Block
    {
        public static bool PauseCrushing = false;
        public int charge = 1;
        public int powerNow = 0;
        public int power = 0;
        public int directionX = 0;
        public int directionY = 1;
        public float moveSpeed = 3f;
        public Transform luquidRoot;
        public Transform luquidTop;
        public SpriteRenderer luquid;
        public AnimationCurve luquidScaleCurve;
        public float luquidHeight;
        public bool destroing = false;

        public bool charged { get { return powerNow >= charge; } }

        public override void Initialize()
        {
            // The slot's gravity is switched off so chips do not fall through the roller until it
            // is crushed.
            this.persistant = true;
            this.slot.gravity = false;
            // Stores the creation event so that a crush in the same event is ignored.
            _birth = SessionAssistant.Instance.EventCount;
            luquidRoot.rotation = Quaternion.identity;
            this.AddPower(0);
        }

        public void AddPower(int power)
        {
            this.power += power;
            // Fill fraction: with charge 4 and power 3, t is 0.75. The top sits at three quarters
            // of luquidHeight, and the texture offset is Lerp(1, -0.05, 0.75) = 0.2125.
            var t = (float)this.power / charge;
            this.luquidTop.localPosition = new Vector3(this.luquidTop.localPosition.x, luquidHeight * t);
            this.luquidTop.localScale = Vector3.one * luquidScaleCurve.Evaluate(t);
            this.luquid.material.SetTextureOffset("_AlphaTex", new Vector2(0, Mathf.Lerp(1, -0.05f, t)));
            // This is also reached from Initialize, but there the routine exits at once because
            // _birth equals the current event count.
            if (this.power >= charge) TryCrush();
        }

        public override bool ProcessMatchIn() { return true; }
        public override bool ProcessExplodeIn() { return true; }

        public override bool ProcessMatchNear(int nearId) { return true; }

        public override void TryCrush(bool force = false)
        {
            // The force argument is not read, so every call goes through the event-count check in
            // CrushRoutine.
            this.StartCoroutine(CrushRoutine());
        }

        IEnumerator CrushRoutine()
        {
            if (_birth == SessionAssistant.Instance.EventCount)
                yield break;
            
            _birth = SessionAssistant.Instance.EventCount;
            // Marks the roller as being destroyed before any wait, so that state holds during the
            // pause.
            destroing = true;

            if (PauseCrushing)
                yield return new WaitWhile(() => { return PauseCrushing; });

            Slot maxSlot = null;
            float dist = 0f;
            List<Slot> availSlots = new List<Slot>();
            // The roller's own slot is held and cleared first, and then the sweep walks away from
            // it.
            slot.waitChip = true;
            slot.SetBlock(null);
            slot.ProcessClear();
            if (directionX != 0)
            {
                // The loop stops when x equals target, so directionX must be a step that lands
                // exactly on it; a roller already at its edge sweeps nothing.
                int target = directionX <= 0 ? 0 : FieldAssistant.Instance.FieldWidth;
                int x = slot.x;
                while (x != target)
                {
                    x += directionX;
                    var s = FieldAssistant.Instance.GetSlot(x, slot.y);
                    // Horizontal sweeps skip slots that hold an obstacle. The vertical branch
                    // below has no such check.
                    if (s != null && !s.GetObstacle())
                    {
                        maxSlot = s;
                        dist = Mathf.Abs(slot.x - x);
                        // Each clear is delayed by its distance divided by moveSpeed. With
                        // moveSpeed 3, a slot three cells away clears after 1 second, as the
                        // roller reaches it. dist ends as the distance of the last slot added.
                        s.Invoke("ProcessClear", dist / moveSpeed);
                        s.waitChip = true;
                        availSlots.Add(s);
                    }
                }
            }
            else if (directionY != 0)
            {
                int target = directionY <= 0 ? 0 : FieldAssistant.Instance.FieldHeight - 1;
                int y = slot.y;
                while (y != target)
                {
                    y += directionY;
                    var s = FieldAssistant.Instance.GetSlot(slot.x, y);
                    if (s != null)
                    {
                        maxSlot = s;
                        dist = Mathf.Abs(slot.y - y);
                        s.Invoke("ProcessClear", dist / moveSpeed);
                        s.waitChip = true;
                        availSlots.Add(s);
                    }
                }
            }
            _animation.Play("Move");
            var time = dist / moveSpeed;
            // The roller moves to the furthest cleared slot in a time that matches the clear
            // delays of the slots it passes; with none to clear it stays where it is.
            var tween = this.transform.DOMove(maxSlot ? maxSlot.transform.position : transform.position, time).SetEase(Ease.Linear);
            yield return new WaitForSeconds(tween.Duration());

            // Waiting flags are released only after the tween, so no chips refill the path while
            // the roller is still on it.
            foreach (var s in availSlots)
                s.waitChip = false;
            slot.waitChip = false;
            AudioAssistant.Instance.Shot("BlockCrush");
            _animation.Play("Destroy");

            level = 0;
            // Level 0 and a zero entry in the field's block grid record that the cell no longer
            // holds a block.
            FieldAssistant.Instance.field.blocks[slot.x, slot.y] = 0;
            slot.gravity = true;
            SlotGravity.Reshading();
            yield return new WaitWhile(() => { return _animation.isPlaying; }); 
            GameObject.Destroy(this.gameObject);
        }
    }
}
