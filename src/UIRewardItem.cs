using UnityEngine;

/// <summary>Shows a reward's icon and amount.</summary>
public class UIRewardItem : MonoBehaviour
{
    public void SetReward(BaseReward reward, bool showAmount = true)
    {
        throw new System.NotImplementedException("Mail, reward and special-offer popups");
    }
}
