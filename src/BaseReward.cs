public enum RewardType
{
    Coins,
    Booster,
    Dress,
    Animal,
    PetSkin,
    BuildingProgress,
    BuildingCustomization
}

/// <summary>Something the player is given: coins, a booster, or an item of the garden.</summary>
public abstract class BaseReward
{
    public RewardType type;
    public int amount;
    public string reqName;
    public string additionalName;

    public static BaseReward CreateRewardByType(RewardType type, int amount, string reqName = null, string additionalName = null)
    {
        throw new System.NotImplementedException("Mail, reward and special-offer popups");
    }

    public RewardType GetRewardType()
    {
        return type;
    }

    public virtual string GetUIPrefabName()
    {
        throw new System.NotImplementedException("Mail, reward and special-offer popups");
    }

    public virtual void DoPostAction()
    {
        throw new System.NotImplementedException("Mail, reward and special-offer popups");
    }
}

public class CoinsReward : BaseReward
{
    public int GetAmount()
    {
        return amount;
    }
}

public class BoosterReward : BaseReward
{
}
