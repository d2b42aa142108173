/*
 * Rest state that lowers its move count on each FinishMove. Once the count reaches zero or below,
 * it moves the snail to LockingState with its locking delay. An explosion or booster sends it to
 * HidingState at once.
 */
namespace Match3Engine.StatebleItem.SnailStates
{
    public class AfterIdleRest : IState<Snail>
    {
        int _restingMoves;

        public AfterIdleRest(int restingMoves)
        {
            _restingMoves = restingMoves;
        }

        public void FinishMove(Snail context)
        {
            --_restingMoves;

            if (_restingMoves <= 0)
                context.ChangeState(new LockingState(context.afterLockingDelay));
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
            context.ChangeState(new HidingState());
            return true;
        }
    }
}
