using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>An offer the player can buy from the store: a pack of rewards.</summary>
public class SpecialOffer
{
    public string productId;
    public RewardsList RewardsList = new RewardsList();

    /// <summary>Buys the offer; only a purchase the store answers as paid gives its rewards.</summary>
    public void Use()
    {
        Billing.Store.Purchase(productId, paid =>
        {
            if (paid)
                foreach (var reward in RewardsList.rewards)
                    reward.DoPostAction();
        });
    }
}

/// <summary>The rewards of an offer.</summary>
public class RewardsList
{
    public List<BaseReward> rewards = new List<BaseReward>();

    public CoinsReward GetCoinsReward()
    {
        return rewards.Find(r => r is CoinsReward) as CoinsReward;
    }
}

/// <summary>An offer's texts, by their keys in the category Offers.</summary>
public class SpecialOfferSO : ScriptableObject
{
    public string titleKey;
    public string descriptionKey;

    public string GetLocalizedTitleText()
    {
        return Language.Get(titleKey, "Offers");
    }

    public string GetLocalizedDescriptionText()
    {
        return Language.Get(descriptionKey, "Offers");
    }
}

/// <summary>The player's special offers.</summary>
[Serializable]
public class SpecialOffersController
{
    public bool WindowOpen { get; private set; }

    public void ReportSpecialOfferWindowStateChange(bool opened)
    {
        WindowOpen = opened;
    }
}

/// <summary>An offer window.</summary>
public class UISpecialOfferPopup : UIBaseSpecialOfferPopup
{
}
