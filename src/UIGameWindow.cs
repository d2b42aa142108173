using System;
using UnityEngine;

/// <summary>The garden's main window: its HUD, icons and bottom elements.</summary>
public class UIGameWindow : UIBaseWindow
{
    [SerializeField] public UIRewardAnimation RewardAnimation;

    public void HideHUD() { throw new NotImplementedException("The start, and a level's board is built"); }
    public void ShowHUD() { throw new NotImplementedException("The start, and a level's board is built"); }
    public void ShowHideIcons(bool show) { throw new NotImplementedException("The start, and a level's board is built"); }
    public void UpdateElements() { throw new NotImplementedException("Winning, losing and leaving a level"); }
    public void SetAddedTPointsCount(int points) { throw new NotImplementedException("Winning, losing and leaving a level"); }
    public void HideBottomElements() { throw new NotImplementedException("Mail, reward and special-offer popups"); }
    public void ShowBottomElements() { throw new NotImplementedException("Mail, reward and special-offer popups"); }
}

/// <summary>Flies reward icons from a point to their counter on the HUD.</summary>
public class UIRewardAnimation : MonoBehaviour
{
    public void PlayRewardAnimation(BaseReward reward, RectTransform startPoint, Action onComplete, bool isBooster)
    {
        throw new NotImplementedException("Mail, reward and special-offer popups");
    }

    public void KillRewardAnimation()
    {
        throw new NotImplementedException("Mail, reward and special-offer popups");
    }
}
