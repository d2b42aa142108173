/*
 * Mail popup shown when a chapter is finished. Opening hides the game's bottom elements and shows
 * the money view. Once the window is fully open, it reports Accepted to the callback and flies any
 * coins reward, switching to the area-restored view when the coins land. A share button appears
 * only when a chapter id is set and location sharing is available, and a completed share closes
 * the popup. Closing stops the reward animation and brings the bottom elements back.
 */
using UnityEngine;

public class UIChapterRewardPopup : UIBaseMailPopup
{
    [SerializeField] private GameObject _shareButton;
    [SerializeField] private GameObject _goMoney = null;
    [SerializeField] private GameObject _goAreaRestored = null;

    private string _chapterId;

    protected override void CreateWindow()
    {
        base.CreateWindow();

        UpdateShareButton();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").HideBottomElements();
        SwitchMoney(true);
    }

    public override void OnWindowStateChanged()
    {
        // Accepted is reported as soon as the window is open, so the callback is already used up
        // before any button press.
        if (CurrentState == WindowState.Opened)
        {
            if (_callback != null)
            {
                _callback(new PopupCallbackParameters
                {
                    CallbackType = PopupCallbackType.Accepted
                });
                _callback = null;
            }

            CoinsMailReward coinsReward = GetCurrentCoinsReward();
            if (coinsReward != null)
            {
                BaseReward reward = BaseReward.CreateRewardByType(RewardType.Coins, coinsReward.Coins);
                UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").RewardAnimation.PlayRewardAnimation(reward, startPointOfCoinAnim, () =>
                {
                    SwitchMoney(false);
                }, false);
            }
        }
    }

    public override void ReceiveUIEvents(UIEventsArgs args)
    {
        switch (args.eventType)
        {
            case UIEventType.SocialPostShared:
                CloseWindow();
                break;
        }
    }

    public override void CloseWindow()
    {
        var game = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        game.RewardAnimation.KillRewardAnimation();
        game.ShowBottomElements();
        
        base.CloseWindow();
    }

    private void UpdateShareButton()
    {
        // Checked when the window is created and again by SetData, so a chapter id set later still
        // shows the button.
        _shareButton.SetActive(_chapterId != null && MonoSingleton<SocialController>.Instance.IsShareAvailable(SocialShareType.LocationCompleted));
    }

    public void SetData(string chapterId)
    {
        _chapterId = chapterId;
        UpdateShareButton();
    }

    public void OnShareButtonClick()
    {
        MonoSingleton<SocialController>.Instance.ShareWithLogin(SocialShareType.LocationCompleted, _chapterId);
    }

    private void SwitchMoney(bool value)
    {
        _goMoney.SetActive(value);
        _goAreaRestored.SetActive(!value);
    }
}
