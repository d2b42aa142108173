using UnityEngine;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// Чистая колба.
/// </summary>
public class LiquidBottle : MonoBehaviour, ILiquidBottle
{
    /// <summary>
    /// Скорость заполнения колбы.
    /// </summary>
    public float ProccesSpeed = 0;

    /// <summary>
    /// Емкость колбы.
    /// </summary>
    [SerializeField]
    private float _capacity = 0;

    /// <summary>
    /// Имеет ли колба цель по заполнению.
    /// </summary>
    private bool _processing = false;

    #region Properties

    /// <summary>
    /// Весь объем колбы зарезервирован для влития.
    /// </summary>
    public bool FullReserve
    {
        // True once reservations reach the capacity. With capacity 0 it is true from the start.
        get { return Capacity <= ReservedCapacity; }
    }

    /// <summary>
    /// В колбе нет зарезервированых объемов.
    /// </summary>
    public bool EmptyReserve
    {
        get { return ReservedCapacity <= 0; }
    }

    /// <summary>
    /// Колба заполнена.
    /// </summary>
    public bool Filled
    {
        get { return Capacity <= FillingProgress; }
    }

    /// <summary>
    /// Колба пуста.
    /// </summary>
    public bool Emptied
    {
        get { return FillingProgress <= 0; }
    }

    /// <summary>
    /// Объем зарезервированный для влития.
    /// </summary>
    public float ReservedCapacity { get; private set; }

    /// <summary>
    /// Процесс разлива.
    /// </summary>
    public float FillingProgress { get; private set; }

    /// <summary>
    /// Объем влитой жидкости, к которому стремится.
    /// </summary>
    public float FillingProgressLimit { get; private set; }

    /// <summary>
    /// Емкость колбы.
    /// </summary>
    public float Capacity
    {
        get { return _capacity; }
        // Negative values are clamped to 0, so capacity is never negative.
        set { _capacity = Mathf.Clamp(value, 0, float.MaxValue); }
    }

    /// <summary>
    /// Колба разливает жидкость.
    /// </summary>
    public bool Processing { get { return _processing; } }

    #endregion

    #region Actions

    /// <summary>
    /// Событие вызываемое в момент полного заполнения колбы.
    /// </summary>
    public UnityAction<LiquidBottle> OnFilled = null;

    /// <summary>
    /// Событие вызываемое в момент полного освобождения/опустошения колбы.
    /// </summary>
    public UnityAction<LiquidBottle> OnEmptied = null;

    public UnityAction<LiquidBottle> OnProccesing = null;

    public UnityAction<LiquidBottle> OnProccessingStart = null;

    public UnityAction<LiquidBottle> OnProccessingFinish = null;

    #endregion
    /// <summary>
    /// Зарезервировать объем колбы для влития.
    /// </summary>
    /// <param name="amount">Количество резервируемой жидкости.</param>
    public void ReserveCapacity(float amount)
    {
        // The reserved total stays within 0..Capacity. For example, capacity 10, reserved 8 and
        // amount +5 gives 10; reserved 3 and amount −5 gives 0.
        var res = Mathf.Clamp(ReservedCapacity + amount, 0, Capacity);

        // The value is written only when it actually changes.
        if (ReservedCapacity < res || res < ReservedCapacity)
            ReservedCapacity = res;
    }

    /// <summary>
    /// Влитие количества жидкости в колбу.
    /// </summary>
    /// <param name="amount">Количество резервируемой жидкости.</param>
    public void FillIn(float amount)
    {
        // Sets the target level, not the current one; the coroutine then moves FillingProgress
        // toward it. A negative amount drains the bottle.
        var res = Mathf.Clamp(FillingProgressLimit + amount, 0, Capacity);

        if (FillingProgressLimit < res || res < FillingProgressLimit)
        {
            FillingProgressLimit = res;
            // Only one routine runs at a time; a running routine picks up the new limit because it
            // reads the property on every frame.
            if(!_processing)
            {
                _processing = true;
                StartCoroutine(ProccesRoutine());
            }
        }
    }

    public override string ToString()
    {
        return string.Format("{0} Liquid: {1}, FillingProgress: {2}, FillingProgressLimit: {3}, Capacity: {4}, Filled: {5}, Emptied: {6}", gameObject.name, ReservedCapacity.ToString(), FillingProgress.ToString(), FillingProgressLimit.ToString(), Capacity.ToString(), Filled.ToString(), Emptied.ToString());
    }

    private IEnumerator ProccesRoutine()
    {
        EventHelper.SafeCall(OnProccessingStart, this);

        // Exact float comparison works because MoveTowards lands exactly on the target. If
        // ProccesSpeed is 0 the loop never ends.
        while (FillingProgress != FillingProgressLimit)
        {
            FillingProgress = Mathf.MoveTowards(FillingProgress, FillingProgressLimit, Time.deltaTime * ProccesSpeed);
            EventHelper.SafeCall(OnProccesing, this);
            yield return null;
        }

        _processing = false;

        EventHelper.SafeCall(OnProccessingFinish, this);

        // Filled is checked first, so a zero-capacity bottle reports filled rather than emptied.
        if (Filled)
            EventHelper.SafeCall(OnFilled, this);
        else if (Emptied)
            EventHelper.SafeCall(OnEmptied, this);
    }
}
