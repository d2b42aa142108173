/*
 * Mail popup that also shows booster rewards. Each SetMail first removes the reward items of the
 * previous mail. It then creates one item per BoosterMailReward from the RewardPrefabs resources
 * and places it under the parent set for its booster type. Other reward kinds get no item here.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBoosterRewardPopup : UIBaseMailPopup
{
    [System.Serializable]
    public class BoosterPlacement
    {
        public BoosterType boosterType;
        public RectTransform parent;
    }
    [SerializeField]
    private BoosterPlacement[] _boosterPlacements;

    private List<UIRewardItem> _rewardItems = new List<UIRewardItem>();

    protected override void SetMail(Mail mail)
    {
        base.SetMail(mail);
        foreach (var rewardItem in _rewardItems)
        {
            Destroy(rewardItem.gameObject);
        }
        _rewardItems.Clear();

        foreach (var reward in mail.Rewards)
        {
            var booster = reward as BoosterMailReward;
            if (booster != null)
            {
                GameObject rewardPrefab = ResourceManager.GetResource<GameObject>("RewardPrefabs", reward.GetUIPrefabName());
                UIRewardItem rewardItemUI = Instantiate(rewardPrefab).GetComponent<UIRewardItem>();
                rewardItemUI.SetReward(reward);
                // GetBoosterPlacement returns null when no placement matches the type, which
                // leaves the item at the scene root. worldPositionStays false keeps the prefab's
                // layout values.
                rewardItemUI.transform.SetParent(GetBoosterPlacement(booster.Type), false);
                _rewardItems.Add(rewardItemUI);
            }
        }

    }

    private Transform GetBoosterPlacement(BoosterType boosterType)
    {
        for (int i = 0; i < _boosterPlacements.Length; i++)
        {
            if (_boosterPlacements[i].boosterType == boosterType)
                return _boosterPlacements[i].parent;
        }
        return null;
    }
}
