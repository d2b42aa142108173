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
    public class UILizardRunAwayWindow : Assets.Scripts.Match3.Stage1.UILevelFailWindow
    {
        public int steps = 3;

        protected override Goods Extra()
        {
            return new ReturnLizards { Count = steps };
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
        public void ApplyParams()
        {
        }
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
}
