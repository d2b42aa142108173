/*
 * A board creature that sits on a slot, locks the slot and its chip, and steps through a chain of
 * states once per player move. MainRoutine watches the session move count. After each change, it
 * waits until the board can wait and then calls the current state's FinishMove; states replace
 * themselves through ChangeState. Slot ownership is tracked in the static slotsWithSnails list and
 * in the field's snails grid. LockSlot and UnlockSlot keep a single snapshot of a slot's original
 * flags so the lock can be undone. Initialize needs SetSlot to have been called first.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Match3Engine.StatebleItem;
using Match3Engine.StatebleItem.SnailStates;

namespace Match3Engine
{
    public class Snail : ChipBehaviour
    {
        /// <summary>
        /// Shared by all snails, so states can reject a slot that another snail holds or is moving
        /// to.
        /// </summary>
        public static List<Slot> slotsWithSnails = new List<Slot>();

        [SerializeField]
        Animation animation;

        public GameObject shell;
        public int afterIdleDelay;
        public int afterLockingDelay;
        public int afterMovingDelay;
        public int sleepMoves;
        public float movingSpeed;

        Slot _slot;
        IState<Snail> _state;
        int _lastMovesCount;

        Coroutine _mainRoutine;


        private IState<Snail> _explosionEventState;

        void Awake()
        {
            FieldAssistant.Instance.CacheItem(this);
        }

        void OnDestroy()
        {
            // On destruction the shell goes to the collect logic as a snail item, launched from the
            // snail's position.
            if (SessionAssistant.logic != null) 
                SessionAssistant.logic.Collect(new CollectItemData() { id = (int)CollectItemId.Snail, item = this.shell.transform, bornPos = this.transform.position, simple = false });

            this._explosionEventState = null;
            this.StopCoroutine(_mainRoutine);
            if (FieldAssistant.HasInstance)
            {
                // Done only while the field assistant still exists. The snail's cell in the snails
                // grid is cleared.
                FieldAssistant.Instance.field.snails[GetSlot().x, GetSlot().y] = 0;
                FieldAssistant.Instance.RemoveCachedItem(this);
            }
        }

        IEnumerator MainRoutine()
        {
            while (true)
            {
                // Reacts only after a move has been made, while the game is running, and once per
                // change in the count. A jump of several moves between checks still gives a single
                // FinishMove.
                if (0 < SessionAssistant.Instance.MovesCount && !SessionAssistant.logic.IsFinished && _lastMovesCount != SessionAssistant.Instance.MovesCount)
                {
                    _lastMovesCount = SessionAssistant.Instance.MovesCount;
                    
                    // Waits until the board has been able to wait for 0.3 seconds before the current
                    // state is advanced.
                    yield return Utils.WaitFor(SessionAssistant.Instance.CanIWait, 0.3f);
                    _state.FinishMove(this);
                }
                else yield return null;
            }
        }

        public override Chip GetChip()
        {
            return !_slot ? null : _slot.GetChip();
        }

        public void Initialize(Match3Level.CellData data)
        {
            FieldAssistant.Instance.field.snails[GetSlot().x, GetSlot().y] = 1;
            this.afterIdleDelay = data.afterIdleDelay;
            this.afterLockingDelay = data.afterLockingDelay;
            this.afterMovingDelay = data.afterMovingDelay;
            this.sleepMoves = data.sleepMoves;
            this.movingSpeed = data.movingSpeed;

            // Recording the current count means the first FinishMove comes with the next move, not
            // at once.
            _lastMovesCount = SessionAssistant.Instance.MovesCount;
            // DummyState's constructor registers the snail on its slot and locks it, so the slot
            // must be set before this call.
            ChangeState(new DummyState(this));
            _mainRoutine = StartCoroutine(MainRoutine());
        }

        public Slot GetSlot()
        {
            return this._slot;
        }

        public void SetSlot(Slot slot)
        {
            _slot = slot;
            // The snail is parented without keeping its world position, then snapped to the slot's
            // world position.
            transform.SetParent(slot.transform, false);
            transform.position = slot.transform.position;
        }

        /// <summary>
        /// A single snapshot of a slot's and its chip's flags, taken by the last LockSlot. A second
        /// LockSlot overwrites it, so each lock must be undone before another slot is locked.
        /// </summary>
        DefLock defLock;
        struct DefLock
        {
            public bool slotGravity;
            public bool slotLocked;
            public bool chipLockMatch;
            public bool chipLockSwap;
            public bool chipLockDestroy;
            public bool chipLockGravity;
            public bool chipLockReplace;
        }

        public void LockSlot(Slot slot)
        {
            defLock = new DefLock()
            {
                slotGravity = slot.gravity,
                slotLocked = slot.locked
            };

            slot.gravity = false;
            slot.locked = true;
            var chip = slot.GetChip();
            // With no chip at lock time, the chip fields stay false. An UnlockSlot that later
            // finds a chip then sets all of that chip's locks to false.
            if (chip)
            {
                defLock.chipLockMatch = chip.lockMatch;
                defLock.chipLockSwap = chip.lockSwap;
                defLock.chipLockDestroy = chip.lockDestroy;
                defLock.chipLockGravity = chip.lockGravity;
                defLock.chipLockReplace = chip.lockReplace;

                chip.lockMatch = true;
                chip.lockSwap = true;
                chip.lockDestroy = true;
                chip.lockGravity = true;
                chip.lockReplace = true;
            }
        }

        public void UnlockSlot(Slot slot)
        {
            slot.gravity = defLock.slotGravity;
            slot.locked = defLock.slotLocked;
            var chip = slot.GetChip();
            if (chip)
            {
                chip.lockMatch = defLock.chipLockMatch;
                chip.lockSwap = defLock.chipLockSwap;
                chip.lockDestroy = defLock.chipLockDestroy;
                chip.lockGravity = defLock.chipLockGravity;
                chip.lockReplace = defLock.chipLockReplace;
            }
        }

        public void SetLocker(Slot slot)
        {
            // An existing shell gains one power level, up to its maximum. A chip without a shell
            // gets one through the field assistant.
            if (slot.GetChip())
            {
                var shell = slot.GetChip().shell;
                if (shell)
                {
                    if (shell.power < shell.MaxPower)
                        shell.SetPower(shell.power + 1);
                }
                else
                {
                    FieldAssistant.Instance.SetLockAndShell(slot.GetChip(), slot.x, slot.y, 0, 1);
                }
            }
        }

        public void ChangeState(IState<Snail> state)
        {
            // The old state is deactivated first, which stops its coroutine, before the new state
            // starts its own.
            if (_state != null)
                _state.OnDeactivate(this);

            _state = state;
            _state.OnActivate(this);
        }

        public bool ProcessBooster(BoosterType booster)
        {
            return _state.ProcessBooster(this, booster);
        }

        public bool ProcessExplodeIn()
        {
            // Each state instance receives at most one explosion. Repeat hits while the same state
            // is active return true without reaching it.
            if (_explosionEventState != _state)
            {
                _explosionEventState = _state;
                return _state.ProcessExplodeIn(this);
            }

            return true;
        }

        public float PlayAnimation(string name)
        {
            animation.Play(name);
            // The clip length is returned so that states can wait out the animation.
            return animation[name].length;
        }

        public void StopAnimation(string name)
        {
            animation.Stop(name);
        }

        public bool PlayingAnimation(string name)
        {
            return animation.IsPlaying(name);
        }
    }
}
