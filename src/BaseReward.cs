using System;
using Assets.Scripts.Core;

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

    protected static PlayerProgress Progress
    {
        get { return MonoSingleton<StorageController>.Instance.Progress; }
    }

    /// <summary>The reward of the type: coins, a booster (reqName names it), or an item of the garden (reqName).</summary>
    public static BaseReward CreateRewardByType(RewardType type, int amount, string reqName = null, string additionalName = null)
    {
        BaseReward reward;
        switch (type)
        {
            case RewardType.Coins: reward = new CoinsReward(); break;
            case RewardType.Booster: reward = new BoosterReward(); break;
            default: reward = new ItemReward(); break;
        }
        reward.type = type;
        reward.amount = amount;
        reward.reqName = reqName;
        reward.additionalName = additionalName;
        return reward;
    }

    public RewardType GetRewardType()
    {
        return type;
    }

    /// <summary>The view of the reward's item, under RewardPrefabs.</summary>
    public virtual string GetUIPrefabName()
    {
        return "Reward" + type;
    }

    /// <summary>What follows the reward: the player is given it.</summary>
    public abstract void DoPostAction();
}

public class CoinsReward : BaseReward
{
    public int GetAmount()
    {
        return amount;
    }

    public override void DoPostAction()
    {
        Progress.coins += amount;
    }
}

public class BoosterReward : BaseReward
{
    public override void DoPostAction()
    {
        MonoSingleton<GameController>.Instance.AddBooster((BoosterType)Enum.Parse(typeof(BoosterType), reqName), amount);
    }
}

/// <summary>An item of the garden: a dress, an animal, a pet's skin, or a building's progress or look.</summary>
public class ItemReward : BaseReward
{
    public override void DoPostAction()
    {
        Progress.items.Add(reqName);
    }
}
