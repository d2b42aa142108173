/*
 * Shows a daily challenge reward, either as an earned reward or, with infoMode, as a preview
 * opened from the progress popup. SetData must be called before OpenWindow. Opening shows a sprite
 * from the challenge bundle for dress, animal, pet skin and building rewards, and a reward item
 * prefab for all other types. Closing outside preview mode runs the reward's follow-up: a
 * challenge action, a post action or a reward fly animation. Closing in preview mode re-enables
 * the progress popup's shtick. Per-opening state is then cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeRewardPopUp : UIBaseWindow
{
    public RectTransform rewardsRoot = null;
    public GameObject _simpleRewards;
    public Image _imageReward;
    public GameObject aliceObj;
    public GameObject boxObj;
    public GameObject butPlay;

    private ChallengeRewardData _reward;
    private BaseReward _bReward;
    /// <summary>
    /// Set only when a reward item prefab is created. It is the start point of the reward fly
    /// animation on close.
    /// </summary>
    private RectTransform _rewardItem;

    private DailyChallenge _dc;

    /// <summary>
    /// True for the preview opened by the progress popup. The preview shows no character, box or
    /// play button, and closing it runs no reward follow-up.
    /// </summary>
    private bool _infoMode = false;

    public void SetData(DailyChallenge dc, ChallengeRewardData reward, BaseReward bReward, bool infoMode = false)
    {
        _reward = reward;
        _dc = dc;
        _bReward = bReward;
        _infoMode = infoMode;
    }

    public override void OpenWindow()
    {
        base.OpenWindow();

        if (!_infoMode)
        {
            UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").HideBottomElements();
        }
        // Without both a challenge and a reward, neither reward slot is changed.
        if (_dc != null && _bReward != null)
        {
            switch (_bReward.GetRewardType())
            {
                case RewardType.Dress:
                case RewardType.Animal:
                case RewardType.PetSkin:
                case RewardType.BuildingProgress:
                case RewardType.BuildingCustomization:
                    {
                        _simpleRewards.SetActive(false);
                        _imageReward.gameObject.SetActive(true);
                        _imageReward.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<Sprite>(_dc.DCSO.bundlesName, _reward.iconName, true);
                         break;
                    }
                default:
                    {
                        _imageReward.gameObject.SetActive(false);
                        _simpleRewards.SetActive(true);
                        string prefab = _bReward.GetUIPrefabName();
                        GameObject rewardPrefab = ResourceManager.GetResource<GameObject>("RewardPrefabs", prefab);
                        // If the prefab is not found, _rewardItem stays null.
                        if (rewardPrefab != null)
                        {
                            UIRewardItem rewardItemUI = Instantiate(rewardPrefab).GetComponent<UIRewardItem>();
                            rewardItemUI.SetReward(_bReward, false);
                            _rewardItem = rewardItemUI.GetComponent<RectTransform>();
                            _rewardItem.SetParent(rewardsRoot, false);
                        }
                        break;
                    }
            }
        }
        aliceObj.SetActive(!_infoMode);
        boxObj.SetActive(!_infoMode);
        butPlay.SetActive(!_infoMode);
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        if (!_infoMode)
        {
            UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").ShowBottomElements();
        }
        // The follow-up is chosen by the reward data's type. Dress rewards run the reward's own
        // post action instead of a challenge action. All other types, such as coins, fly from the
        // shown item, and the last argument is true only for booster rewards.
        if (_bReward != null && !_infoMode)
        {
            switch (_reward.type)
            {
                case RewardType.Animal:
                case RewardType.PetSkin:
                case RewardType.BuildingProgress:
                case RewardType.BuildingCustomization:
                    {
                        MonoSingleton<GameController>.Instance.DailyChallenges.TryPlayChallengeAction(_reward.questToPlay);
                        break;
                    }
                case RewardType.Dress:
                    {
                        _bReward.DoPostAction();
                        break;
                    }
                default:
                    {
                        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").RewardAnimation.PlayRewardAnimation(_bReward, _rewardItem, null,
                            _bReward is BoosterReward);
                        break;
                    }
            }
        }

        if (_infoMode)
        {
            UIChallengesProgressPopup progressPopup = UIMainController.Instance.GetWindow<UIChallengesProgressPopup>("ChallengeProgressPopup");
            progressPopup.EnableShtick(true);
        }
        // Reset so the next SetData starts clean; _infoMode returns to false by default. A previewed
        // reward item is removed, so the next opening shows only its own.
        if (_infoMode && _rewardItem)
            Destroy(_rewardItem.gameObject);
        _bReward = null;
        _rewardItem = null;
        _dc = null;
        _infoMode = false;
    }
}
