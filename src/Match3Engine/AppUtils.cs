using UnityEngine;

namespace Match3Engine
{
    public static class AppUtils
    {
        /// <summary>Reports a line to the remote log, with the level being played.</summary>
        public static void LogToUnityServerWithLevel(string message)
        {
            RemoteLogging.RemoteLog.Send("[level " + MonoSingleton<LevelLoadController>.Instance.LoadedLevelNum + "] " + message);
        }

        /// <summary>Lets the screen sleep, or keeps it awake while a level plays.</summary>
        public static void EnableScreenSleep(bool enable)
        {
            Screen.sleepTimeout = enable ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
        }
    }
}
