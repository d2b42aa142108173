// Stand-in for the remote error log the game reports to: no server here, so each line sent is recorded in memory.
using System.Collections.Generic;

namespace RemoteLogging
{
    public static class RemoteLog
    {
        public static readonly List<string> Sent = new List<string>();

        static RemoteLog() { UnityEngine.Host.ResetHandlers += () => Sent.Clear(); }

        public static void Send(string line)
        {
            Sent.Add(line);
        }
    }
}
