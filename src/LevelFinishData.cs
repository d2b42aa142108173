/// <summary>
/// Carries one level's results to the completion window and analytics. The constructor fixes the
/// read-only fields, while oldCoins, oldStars and addKeys start at zero and are filled in later by
/// the finish handler.
/// </summary>
public struct LevelFinishData
{
    public readonly int levelNum;

    public readonly int bonus1count;
    public readonly int bonus2count;
    public readonly int bonus3count;

    public readonly int coins;
    public readonly int tPoints;

    public readonly bool timerLevel;

    public int oldCoins;
    public int oldStars;

    public int addKeys;

    public LevelFinishData(int pLevelNum, int pBonus1Count, int pBonus2Count, int pBonus3Count, int pCoins, bool pTimerLevel,int ptPoints)
    {
        levelNum = pLevelNum;
        bonus1count = pBonus1Count;
        bonus2count = pBonus2Count;
        bonus3count = pBonus3Count;
        tPoints = ptPoints;
        coins = pCoins;
        timerLevel = pTimerLevel;
        oldCoins = 0;
        oldStars = 0;

        addKeys = 0;
    }
}
