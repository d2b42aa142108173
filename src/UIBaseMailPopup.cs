/*
 * Shows a mail as a popup. SetMail fills the picture, title, numbered body lines, button label and
 * an optional coin cost from the Mail, and OpenMailPopup then opens the popup with a callback. The
 * continue button reports Accepted to that callback once; when the mail carries a coins reward, it
 * flies the coins from startPointOfCoinAnim before closing. CloseWindow clears the mail, fires the
 * callback if it is still pending and stops any running reward animation, so the callback is
 * raised at most once per opening.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIBaseMailPopup : UIPopupWindow
{
	public Image mailImage;
	public TMPro.TMP_Text titleTextElement;
	public TMPro.TMP_Text[] textElements;
	public TMPro.TMP_Text buttonTextElement;

	public RectTransform startPointOfCoinAnim;
	public GameObject goCost;
    public TMPro.TMP_Text costTextElement;
	protected Mail _mail;

	/// <summary>
	/// Stops OnContinueButtonClick from acting on repeat presses; it is set again on each
	/// OpenWindow.
	/// </summary>
	private bool _canPlayAnim;
	[SerializeField] private bool _dontUseNativeSize = false;

	public override void OpenWindow()
	{
		base.OpenWindow();
		_canPlayAnim = true;
	}

    public override void CloseWindow()
    {
        _mail = null;
        // Runs only if the continue button has not already used up the callback.
        if (_callback != null)
        {
            _callback(new PopupCallbackParameters
            {
                CallbackType = PopupCallbackType.Accepted
            });
            _callback = null;
        }

        base.CloseWindow();

        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").RewardAnimation.KillRewardAnimation();
    }

    public void OpenMailPopup(Mail mail, System.Action<PopupCallbackParameters> callback)
	{
		// SetMail runs before OpenPopup, so the content is already in place when the window opens.
		SetMail(mail);
		OpenPopup(callback);
	}

	protected virtual void SetMail(Mail mail)
	{
		_mail = mail;

		if (mailImage != null)
		{
			mailImage.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetResourceAsset<Sprite>("commonresources", "MailSprites", _mail.UISpriteName, "png", false);
			if (!_dontUseNativeSize)
			{
				mailImage.SetNativeSize();
			}
		}

		if (titleTextElement != null)
		{
			titleTextElement.text = Language.Get(_mail.TitleTextKey, "Mails");
		}

		// Body line i reads the key MailTextKey.i. With key "intro" and three elements the keys
		// are "intro.0" to "intro.2", and a key that does not exist blanks its element.
		for (int i = 0; i < textElements.Length; i++)
		{
			string key = string.Format("{0}.{1}", _mail.MailTextKey, i);
			if (Language.Has(key, "Mails"))
			{
				string localizedText = Language.Get(key, "Mails");
				textElements[i].text = TextUtils.ReplaceDialogueTextByUserInput(localizedText);
			}
			else
			{
				textElements[i].text = string.Empty;
			}
		}

		if (buttonTextElement != null)
		{
			buttonTextElement.text = Language.Get(_mail.ButtonTextKey, "Mails");
		}

		if (goCost != null)
		{
            // Only the first coins reward counts. Without one, both cost objects are hidden.
            CoinsMailReward coinsReward = _mail.Rewards.FirstOrDefault(x => x is CoinsMailReward) as CoinsMailReward;
            if (coinsReward != null)
            {
                goCost.SetActive(true);
                costTextElement.gameObject.SetActive(true);
                costTextElement.text = coinsReward.Coins.ToString();
            }
            else
            {
                goCost.SetActive(false);
                costTextElement.gameObject.SetActive(false);
            }
		}
	}

	public CoinsMailReward GetCurrentCoinsReward()
	{
		return (_mail.Rewards.FirstOrDefault(x => x is CoinsMailReward) as CoinsMailReward);
    }

    public void OnContinueButtonClick()
    {
        if (_canPlayAnim)
        {
            _canPlayAnim = false;

            if (_callback != null)
            {
                _callback(new PopupCallbackParameters
                {
                    CallbackType = PopupCallbackType.Accepted
                });
                _callback = null;
            }

            // With a coins reward the window closes once the coins have flown; without one, at once.
            CoinsMailReward coinsReward = GetCurrentCoinsReward();
            if (coinsReward != null)
            {
                BaseReward reward = BaseReward.CreateRewardByType(RewardType.Coins, coinsReward.Coins);
                UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").RewardAnimation.PlayRewardAnimation(reward, startPointOfCoinAnim, () =>
                {
                    CloseWindow();
                }, false);
            }
            else
                CloseWindow();
        }
    }
}
