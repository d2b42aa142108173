/*
 * Rest state that lowers its move count on each FinishMove. Once the count reaches zero or below,
 * it sends the snail to HidingState. Explosions and boosters go to HidingState at once.
 */
namespace Match3Engine.StatebleItem.SnailStates
{
    public class AfterMovingRest : IState<Snail>
    {
        int _restingMoves;

        public AfterMovingRest(int restingMoves)
        {
            _restingMoves = restingMoves;
        }

        public void FinishMove(Snail context)
        {
            --_restingMoves;

            if (_restingMoves <= 0)
                context.ChangeState(new HidingState());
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
