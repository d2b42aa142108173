using System;

namespace Match3Engine.UI.EventQueueController
{
    /// <summary>The queue of windows the garden opens one after another; it waits while IsActive is false.</summary>
    [Serializable]
    public class GardenSceneGameEventsQueue
    {
        public bool IsActive = true;

        /// <summary>The windows waiting their turn, by name.</summary>
        public readonly System.Collections.Generic.Queue<string> Windows = new System.Collections.Generic.Queue<string>();

        /// <summary>The window at the head of the queue has been dealt with: the next one may come.</summary>
        public void TryDequeueCurrentWindow()
        {
            if (Windows.Count > 0)
                Windows.Dequeue();
        }
    }
}
