/*
 * Routes collected items to rollers. Initialize marks the logic complete, replaces the level
 * logic's OnCollectItem with its own handler and caches the Roller items. The handler gives each
 * item to the first uncharged roller whose color equals the item id. It raises powerNow at once,
 * then flies a visual to the roller before calling AddPower. SessionAssistant.processing stays
 * raised for the whole of each flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
public class RollersMiniLogic : LevelMiniLogic
{
    private List<MonoBehaviour> _cachedRollers = new List<MonoBehaviour>();

    public override void Initialize(Match3Level.FieldData fd)
    {
        base.Initialize(fd);

        _complete = true;

        SessionAssistant.logic.OnCollectItem = ChipCollectHandler;
        _cachedRollers = FieldAssistant.Instance.ForceCachedItemsList(typeof(Roller));
    }

    /// <summary>
    /// Returns true when a roller takes the item and false when no uncharged roller matches its id.
    /// </summary>
    private bool ChipCollectHandler(CollectItemData data)
    {
        for (int i = 0; i < _cachedRollers.Count; i++)
        {
            Roller rollerScript = _cachedRollers[i] as Roller;
            if (data.id == rollerScript.color && rollerScript.charged == false)
            {
                // powerNow counts the item immediately, while AddPower(1) runs only after the
                // flight and a further 0.2 s.
                rollerScript.powerNow += 1;
                StartCoroutine(CollectChipRoutine(rollerScript, data));
                return true;
            }
        }
        return false;
    }

    IEnumerator CollectChipRoutine(Roller roller, CollectItemData data)
    {
        SessionAssistant.Instance.processing++;

        GameObject flyChip = null;
        // The item's own objGenerator takes precedence; otherwise the sprite is copied from
        // data.item.
        if (data.objGenerator != null) flyChip = data.objGenerator();
        else flyChip = CopyChip(data.item);

        flyChip.transform.position = data.bornPos;
        FlyAnimation fa = flyChip.GetComponent<FlyAnimation>();
        float animDuration = fa.FlyTo(roller.luquidRoot.position, 1f, 1f);

        AudioAssistant.Instance.Shot("MatchFly", 0.4f);

        yield return new WaitForSeconds(animDuration);


        // Pooled objects return to their pool, and any other object is destroyed.
        IUnityPoolable p = flyChip.GetComponent<IUnityPoolable>();
        if (p != null) p.Despawn();
        else GameObject.Destroy(flyChip);

        roller.AddPower(1);
        yield return new WaitForSeconds(0.2f);

        SessionAssistant.Instance.processing--;
    }

    /// <summary>
    /// Builds a pooled sprite with the chip's child sprite and color, spawned at the chip's
    /// position and scale. In DebugMode, missing parts are logged before they are used.
    /// </summary>
    GameObject CopyChip(Transform chip)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            if (chip == null) Debug.LogError("Method parameter (Transform chip) is null!");
            if (chip.GetComponentInChildren<SpriteRenderer>() == null) Debug.LogError("Sprite renderer in children not found!");
            if (PoolManager.Instance.CollectRollerChip_Pool == null) Debug.LogError("CollectRollerChip_Pool is null!");
            if (PoolManager.Instance.CollectRollerChip_Pool.GetObject() == null) Debug.LogError("CollectRollerChip_Pool.GetObject() returns null!");
        }

        SpriteRenderer sr = chip.GetComponentInChildren<SpriteRenderer>();
        EffectBase newChip = PoolManager.Instance.CollectRollerChip_Pool.GetObject();
        SpriteRenderer rendNewChip = newChip.GetComponent<SpriteRenderer>();

        rendNewChip.color = sr.color;
        rendNewChip.sprite = sr.sprite;

        newChip.Spawn(null, chip.transform.position);
        newChip.transform.localScale = chip.transform.localScale;

        return newChip.gameObject;
    }
}
}
