/*
 * A garden mail's picture, text keys and rewards; each mail reward keeps its number in
 * BaseReward's amount, which the Coins property reads and writes.
 */
using System.Collections.Generic;

/// <summary>A mail the garden sends: its picture, texts and rewards.</summary>
public class Mail
{
    public string UISpriteName;
    public string TitleTextKey;
    public string MailTextKey;
    public string ButtonTextKey;
    public List<BaseReward> Rewards = new List<BaseReward>();
}

public class CoinsMailReward : CoinsReward
{
    public int Coins
    {
        get { return amount; }
        set { amount = value; }
    }
}

public class BoosterMailReward : BaseReward
{
    public BoosterType Type;

    public override string GetUIPrefabName()
    {
        return "RewardBooster";
    }

    /// <summary>
    /// Adds amount boosters of the kind in Type to the player's stock; unlike BoosterReward,
    /// reqName is not parsed.
    /// </summary>
    public override void DoPostAction()
    {
        MonoSingleton<GameController>.Instance.AddBooster(Type, amount);
    }
}
