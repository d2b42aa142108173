using System;
using UnityEngine;

/// <summary>An offer the player can buy: a pack of rewards for a price.</summary>
public class SpecialOffer
{
    public RewardsList RewardsList = new RewardsList();

    public void Use() { throw new NotImplementedException("Mail, reward and special-offer popups"); }
}

/// <summary>The rewards of an offer.</summary>
public class RewardsList
{
    public CoinsReward GetCoinsReward() { throw new NotImplementedException("Mail, reward and special-offer popups"); }
}

/// <summary>An offer's texts.</summary>
public class SpecialOfferSO : ScriptableObject
{
    public string titleKey;
    public string descriptionKey;

    public string GetLocalizedTitleText() { throw new NotImplementedException("Mail, reward and special-offer popups"); }
    public string GetLocalizedDescriptionText() { throw new NotImplementedException("Mail, reward and special-offer popups"); }
}

/// <summary>The player's special offers.</summary>
[Serializable]
public class SpecialOffersController
{
    public void ReportSpecialOfferWindowStateChange(bool opened) { throw new NotImplementedException("Mail, reward and special-offer popups"); }
}

/// <summary>An offer window.</summary>
public class UISpecialOfferPopup : UIBaseSpecialOfferPopup
{
}
