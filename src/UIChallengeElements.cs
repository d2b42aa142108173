using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A level's circle on the challenge map: its number, whether it is passed, and its reward.</summary>
public class UIChallengesProgressElement : MonoBehaviour
{
    public TMP_Text textElement;
    public RectTransform rewardRoot;

    public bool Passed { get; private set; }
    public int LevelNum { get; private set; }
    public GameObject Reward { get; private set; }

    public void UpdateElement(bool passed)
    {
        Passed = passed;
    }

    public void SetLevelNum(int num)
    {
        LevelNum = num;
    }

    /// <summary>Shows the reward of the level, made from its view, or hides it.</summary>
    public void SetRewardToggle(bool on, GameObject rewardPrefab = null)
    {
        if (Reward)
            Destroy(Reward);
        Reward = on && rewardPrefab ? Instantiate(rewardPrefab, rewardRoot, false) : null;
    }
}

/// <summary>A piece of the track between two circles.</summary>
public class UITrackElement : MonoBehaviour
{
    public Image track;

    public Sprite PassedSprite { get; private set; }

    public void SetTrack(Sprite sprite, Sprite passedSprite)
    {
        track.sprite = sprite;
        PassedSprite = passedSprite;
    }

    public void FlipTrack(Vector3 scale)
    {
        track.transform.localScale = scale;
    }

    public Transform TrackTr()
    {
        return track.transform;
    }
}

/// <summary>The player's figure on the challenge map: it stands on a circle, walks to the next, and idles about.</summary>
public class ShtickControl : MonoBehaviour
{
    public bool AIPlaying { get; private set; }

    public RectTransform GetRectTr()
    {
        return (RectTransform)transform;
    }

    public void MoveShtickImmediately(Vector2 pos)
    {
        GetRectTr().anchoredPosition = pos;
    }

    public void MoveShtick(Vector2 pos, float duration)
    {
        var from = GetRectTr().anchoredPosition;
        float t = 0;
        DOTween.To(() => t, x => { t = x; GetRectTr().anchoredPosition = Vector2.Lerp(from, pos, x); }, 1f, duration);
    }

    public void PlayShtickAI()
    {
        AIPlaying = true;
    }

    public void StopShtickAI()
    {
        AIPlaying = false;
    }
}

/// <summary>A two-colour gradient behind a view.</summary>
public class Gradient : MonoBehaviour
{
    public Color bottomColor;
    public Color topColor;
}

/// <summary>The tournament points panel of the challenge map: the points of the level just won.</summary>
public class UIM3TournamentPanel : MonoBehaviour
{
    public CanvasGroup tGroup;

    public int Points { get; private set; }
    public int Level { get; private set; }

    public void ShowPanel(bool show, bool animate)
    {
        tGroup.alpha = show ? 1 : 0;
    }

    public void SetData(LevelFinishData data, int level)
    {
        Points = data.tPoints;
        Level = level;
    }
}
