/*
 * Binds a reward and shows its amount, or empty text when showAmount is false.
 */
using TMPro;
using UnityEngine;

/// <summary>Shows a reward's icon and amount.</summary>
public class UIRewardItem : MonoBehaviour
{
    public TMP_Text amountText;

    public BaseReward Reward { get; private set; }

    public void SetReward(BaseReward reward, bool showAmount = true)
    {
        Reward = reward;
        amountText.text = showAmount ? reward.amount.ToString() : string.Empty;
    }
}
