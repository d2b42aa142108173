using System;
using UnityEngine;

/// <summary>The garden's main window: its HUD, icons and bottom elements.</summary>
public class UIGameWindow : UIBaseWindow
{
    [SerializeField] public UIRewardAnimation RewardAnimation;

    public bool HUDShown { get; private set; }

    public void HideHUD()
    {
        HUDShown = false;
    }

    public void ShowHUD()
    {
        HUDShown = true;
    }

    public void ShowHideIcons(bool show)
    {
    }

    public int Coins { get; private set; }
    public int Stars { get; private set; }
    public int Level { get; private set; }

    /// <summary>Shows the player's coins, stars and level as they are now.</summary>
    public void UpdateElements()
    {
        var game = MonoSingleton<GameController>.Instance;
        Coins = game.GetCoins();
        Stars = game.GetStars();
        Level = game.GetMatch3Level();
    }

    public void SetAddedTPointsCount(int points)
    {
    }

    public bool BottomElementsShown { get; private set; } = true;

    public void HideBottomElements()
    {
        BottomElementsShown = false;
    }

    public void ShowBottomElements()
    {
        BottomElementsShown = true;
    }
}

/// <summary>Flies reward icons from a point to their counter on the HUD, then calls back; killed, it stops with no call.</summary>
public class UIRewardAnimation : MonoBehaviour
{
    public float duration = 1f;

    public bool Playing { get; private set; }

    public void PlayRewardAnimation(BaseReward reward, RectTransform startPoint, Action onComplete, bool isBooster)
    {
        KillRewardAnimation();
        StartCoroutine(Fly(onComplete));
    }

    private System.Collections.IEnumerator Fly(Action onComplete)
    {
        Playing = true;
        yield return new WaitForSeconds(duration);
        Playing = false;
        if (onComplete != null)
            onComplete();
    }

    public void KillRewardAnimation()
    {
        StopAllCoroutines();
        Playing = false;
    }
}
