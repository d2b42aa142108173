using System;

namespace Match3Engine.UI.EventQueueController
{
    /// <summary>The queue of windows the garden opens one after another; it waits while IsActive is false.</summary>
    [Serializable]
    public class GardenSceneGameEventsQueue
    {
        public bool IsActive = true;

        public void TryDequeueCurrentWindow() { throw new NotImplementedException("Daily challenges and endless play"); }
    }
}
