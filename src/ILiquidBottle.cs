/// <summary>
/// A flask that liquid is reserved for and then poured into (LiquidBottle, ColorBottle).
/// </summary>
public interface ILiquidBottle
{
    float ReservedCapacity { get; }
    float FillingProgress { get; }
    float FillingProgressLimit { get; }
    float Capacity { get; set; }
    bool Filled { get; }
    bool Emptied { get; }
    bool FullReserve { get; }
    bool EmptyReserve { get; }
    void ReserveCapacity(float amount);
    void FillIn(float amount);
}
