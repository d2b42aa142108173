using TMPro;
using UnityEngine;

/// <summary>A level's circle on the challenge map.</summary>
public class UIChallengesProgressElement : MonoBehaviour
{
    public TMP_Text textElement;

    public void UpdateElement(bool passed) { throw new System.NotImplementedException("Daily challenges and endless play"); }
    public void SetLevelNum(int num) { throw new System.NotImplementedException("Daily challenges and endless play"); }
    public void SetRewardToggle(bool on, GameObject rewardPrefab = null) { throw new System.NotImplementedException("Daily challenges and endless play"); }
}

/// <summary>A piece of the track between two circles.</summary>
public class UITrackElement : MonoBehaviour
{
    public void SetTrack(Sprite sprite, Sprite passedSprite) { throw new System.NotImplementedException("Daily challenges and endless play"); }
    public void FlipTrack(Vector3 scale) { throw new System.NotImplementedException("Daily challenges and endless play"); }
    public Transform TrackTr() { throw new System.NotImplementedException("Daily challenges and endless play"); }
}

/// <summary>The player's figure on the challenge map.</summary>
public class ShtickControl : MonoBehaviour
{
    public void MoveShtickImmediately(Vector2 pos) { throw new System.NotImplementedException("Daily challenges and endless play"); }
    public void MoveShtick(Vector2 pos, float duration) { throw new System.NotImplementedException("Daily challenges and endless play"); }
    public void PlayShtickAI() { throw new System.NotImplementedException("Daily challenges and endless play"); }
    public void StopShtickAI() { throw new System.NotImplementedException("Daily challenges and endless play"); }
    public RectTransform GetRectTr() { throw new System.NotImplementedException("Daily challenges and endless play"); }
}

/// <summary>A two-colour gradient behind a view.</summary>
public class Gradient : MonoBehaviour
{
    public Color bottomColor;
    public Color topColor;
}

/// <summary>The tournament points panel of the challenge map.</summary>
public class UIM3TournamentPanel : MonoBehaviour
{
    public CanvasGroup tGroup;

    public void ShowPanel(bool show, bool animate) { throw new System.NotImplementedException("Daily challenges and endless play"); }
    public void SetData(LevelFinishData data, int level) { throw new System.NotImplementedException("Daily challenges and endless play"); }
}
