namespace Match3Engine.StatebleItem
{
    /// <summary>A state of an item's state machine; the item is handed to each call.</summary>
    public interface IState<T>
    {
        void OnActivate(T item);
        void OnDeactivate(T item);
        void FinishMove(T item);
        bool ProcessBooster(T item, BoosterType booster);
        bool ProcessExplodeIn(T item);
    }
}
