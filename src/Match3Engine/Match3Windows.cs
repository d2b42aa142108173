using System;
using UnityEngine;

namespace Match3Engine
{
    public enum FlyingElementAnimType
    {
        M3Arc,
        M3ArcWithScale,
        chain_plus_tourpoint,
        chain_plus_tourpoint_x3
    }

    /// <summary>How a flight of reward items from one point of the HUD to another plays.</summary>
    public class UIFlyingAnimParams
    {
        public Vector3 startPoint, endPoint;
        public Rect startWorldRect, endWorldRect;
        public Action callback;
        public Action<int> endFlyingItem;
        public FlyingElementAnimType flyingAnimType;
        public int totalRewardCount;
        public float delayStep;
    }

    /// <summary>The match-3 window over the board: the win text and the flights of coins and points.</summary>
    public class UIMatch3Window : UIBaseWindow
    {
        [SerializeField] public FlyingAnimController AnimController;

        public bool WinTextShown { get; private set; }
        public int TournamentPoints { get; private set; }

        /// <summary>Shows the win text for its duration, telling the caller when it shows and when it is gone.</summary>
        public void ShowWinText(float duration, Action<bool> isShowing)
        {
            StartCoroutine(WinTextRoutine(duration, isShowing));
        }

        private System.Collections.IEnumerator WinTextRoutine(float duration, Action<bool> isShowing)
        {
            WinTextShown = true;
            isShowing(true);
            yield return new WaitForSeconds(duration);
            WinTextShown = false;
            isShowing(false);
        }

        /// <summary>Tournament points fly to the counter, which adds them.</summary>
        public void PlayTournamentPointsAnim(int points, Vector3 startPos, FlyingElementAnimType type)
        {
            TournamentPoints += points;
        }

        /// <summary>The x3 bonus of the energy meter's rainbow: the points are counted twice more.</summary>
        public void ProcessX3TPoints(int points, float delay)
        {
            TournamentPoints += 2 * points;
        }
    }

    /// <summary>Flies reward items along the HUD.</summary>
    public class FlyingAnimController : MonoBehaviour
    {
        /// <summary>One item lands every delay step, each reported with the running total; the callback ends the flight.</summary>
        public void PlayCoinsAnimation(UIFlyingAnimParams animParams)
        {
            StartCoroutine(CoinsRoutine(animParams));
        }

        private System.Collections.IEnumerator CoinsRoutine(UIFlyingAnimParams p)
        {
            for (int i = 1; i <= p.totalRewardCount; i++)
            {
                yield return new WaitForSeconds(p.delayStep);
                if (p.endFlyingItem != null)
                    p.endFlyingItem(i);
            }
            if (p.callback != null)
                p.callback();
        }
    }

    /// <summary>The root of the popups shown over the board.</summary>
    public class Match3PopupsRootWindow : UIBaseWindow
    {
    }

    /// <summary>The tasks of a level of a sequence, shown before it starts.</summary>
    public class UIMatch3TaskAdvancedWindow : UIBaseWindow
    {
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.KeyValuePair<int, int>> Tasks { get; private set; }

        /// <summary>Shows the tasks of the sequence's level and starts it.</summary>
        public void OpenWindowSequence()
        {
            var llc = MonoSingleton<LevelLoadController>.Instance;
            Tasks = llc.GetLevelTasks(llc.LoadedLevelNum);
            OpenWindow();
            MonoSingleton<SessionAssistant>.Instance.CanMatchingBombs(true);
            llc.LoadCurrLevel();
        }

        public void OnPlayButtonClick()
        {
            CloseWindow();
        }
    }

    /// <summary>The animation a tutorial plays over the board.</summary>
    public class UIMatch3FUEAnimationWindow : UIBaseWindow
    {
    }

    /// <summary>Told when a lizard escapes: the player may buy to push the lizards back and go on, or give up.</summary>
    public class UILizardRunAwayWindow : UIBaseWindow
    {
        public int price = 900;
        public int steps = 3;

        public CollectItem[] Collecting { get; private set; }

        public void SetData(CollectItem[] collecting) { Collecting = collecting; }

        public void OnContinueButtonClick()
        {
            if (!MonoSingleton<GameController>.Instance.SpendCoins(price))
                return;
            CloseWindow();
            SessionAssistant.logic.ApplyGoods(new ReturnLizards { Count = steps });
        }

        public void OnGiveUpButtonClick()
        {
            CloseWindow();
            MonoSingleton<LevelLoadController>.Instance.EndMatch3Game();
        }
    }

    /// <summary>A darkening of the screen with a hole, shown over the board by the swap booster.</summary>
    public class UIImageMaskController : MonoBehaviour
    {
        public bool flipXY, mirrorX, mirrorY;
        public Vector2 position;
        public Vector2 scale;
        public float opacity;

        /// <summary>Pushes the mask's values to what draws it; nothing is drawn here.</summary>
        public void ApplyParams() { }
    }

    /// <summary>Goods bought during a level.</summary>
    public abstract class Goods
    {
    }

    public class ExtraBundle : Goods
    {
        public int BombsCount, DynamiteCount, WarheadsCount, LightningCount, HammerCount, SwapCount, MegaBombCount, DepthBombCount, MovesCount;
        public float TimeAdd;
    }

    public class ExtraTime : Goods
    {
        public float Count;
    }

    public class ExtraMoves : Goods
    {
        public int Count;
    }

    public class ReturnLizards : Goods
    {
        public int Count;
    }

    public static class Extensions
    {
        /// <summary>The vector turned by the angle in degrees about z.</summary>
        public static Vector3 Rotate2DVec(this Vector3 v, float degrees)
        {
            float r = degrees * Mathf.Deg2Rad, cos = Mathf.Cos(r), sin = Mathf.Sin(r);
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }

        /// <summary>The rect the transform covers in world units.</summary>
        public static Rect GetWorldRect(this RectTransform rt, Vector3 canvasScale)
        {
            var size = new Vector2(rt.sizeDelta.x * canvasScale.x, rt.sizeDelta.y * canvasScale.y);
            var pos = rt.position;
            return new Rect(pos.x - size.x / 2, pos.y - size.y / 2, size.x, size.y);
        }
    }

    public static class Constants
    {
        public static readonly Color TRANSPARENT_COLOR = new Color(1, 1, 1, 0);

        /// <summary>The sounds of bomb blasts by radius.</summary>
        public static readonly string[] BombCrushSounds = { "BombCrush0", "BombCrush1", "BombCrush2", "BombCrush3", "BombCrush4" };

        /// <summary>Coins a special pays when it goes off after the level is won, by chip id.</summary>
        public static readonly System.Collections.Generic.Dictionary<int, int> CoinsForBomb = new System.Collections.Generic.Dictionary<int, int>();

        /// <summary>The localization keys of the goals, by chip id.</summary>
        public static readonly System.Collections.Generic.Dictionary<int, string> COLLECT_CHIP_LOC = new System.Collections.Generic.Dictionary<int, string>
        {
            { 0, "CollectRed" }, { 1, "CollectOrange" }, { 2, "CollectYellow" }, { 3, "CollectGreen" }, { 4, "CollectBlue" },
            { 5, "CollectViolet" }, { 6, "CollectNut" }, { 12, "CollectCoins" }, { 13, "CollectLadybug" }, { 16, "ClearHoney" },
            { 17, "CollectColorBlock" }, { 30, "CollectClover" }, { 31, "CollectEnergotank" },
            { 40, "CollectRedStar" }, { 41, "CollectOrangeStar" }, { 42, "CollectYellowStar" }, { 43, "CollectGreenStar" },
            { 44, "CollectBlueStar" }, { 45, "CollectVioletStar" }, { 47, "CollectStar" }
        };
    }

    /// <summary>Calls an action after a delay of game time.</summary>
    public static class InvokeHelper
    {
        public static void Invoke(Action action, float delay)
        {
            MonoSingleton<InvokeRunner>.Instance.StartCoroutine(Later(action, delay));
        }

        public static void Invoke<T>(Action<T> action, T arg, float delay)
        {
            Invoke(() => action(arg), delay);
        }

        private static System.Collections.IEnumerator Later(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action();
        }
    }

    /// <summary>Runs InvokeHelper's waits.</summary>
    public class InvokeRunner : MonoSingleton<InvokeRunner>
    {
    }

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
