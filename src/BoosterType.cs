/// <summary>
/// The boosters a player can own: the pre-level ones placed on the board before the first move, and the
/// in-level hammer and swap.
/// </summary>
public enum BoosterType
{
    Bomb,
    TwoBombs,
    Dynamite,
    Lightning,
    DynamiteAndLightning,
    Warhead,
    MegaBomb,
    DepthBomb,
    Hammer,
    Swap
}
