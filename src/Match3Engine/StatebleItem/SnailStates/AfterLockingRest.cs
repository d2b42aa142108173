/*
 * Rest state that lowers its move count on each FinishMove. Once the count reaches zero or below,
 * it switches the snail to MovingState with its moving delay; a starting count of 1 switches on
 * the first move. Explosions and boosters go to HidingState at once.
 */
namespace Match3Engine.StatebleItem.SnailStates
{
    public class AfterLockingRest : IState<Snail>
    {
        int _restingMoves;

        public AfterLockingRest(int restingMoves)
        {
            _restingMoves = restingMoves;
        }

        public void FinishMove(Snail context)
        {
            --_restingMoves;

            if (_restingMoves <= 0)
                context.ChangeState(new MovingState(context.afterMovingDelay));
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
