/*
 * Starting state of a snail. Its constructor runs before ChangeState activates it: it registers
 * the snail on its slot, locks that slot and adds it to the shared list. The first FinishMove
 * moves the snail to IdleState. An explosion or booster sets the flag and calls FinishMove at
 * once, which sends the snail to HidingState.
 */
namespace Match3Engine.StatebleItem.SnailStates
{
    public sealed class DummyState : IState<Snail>
    {
        bool _explode;

        public DummyState(Snail context)
        {
            Slot slot = context.GetSlot();
            slot.SetSnail(context);
            context.LockSlot(slot);
            Snail.slotsWithSnails.Add(slot);
            _explode = false;
        }

        public void FinishMove(Snail context)
        {
            if (_explode)
                context.ChangeState(new HidingState());
            else
                context.ChangeState(new IdleState(context.afterIdleDelay));
        }

        public void OnActivate(Snail context)
        {
        }

        public void OnDeactivate(Snail context)
        {
        }

        public bool ProcessBooster(Snail context, BoosterType booster)
        {
            return ProcessExplodeIn(context);
        }

        public bool ProcessExplodeIn(Snail context)
        {
            _explode = true;
            FinishMove(context);
            return true;
        }
    }
}
