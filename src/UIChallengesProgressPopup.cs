/*
 * Shows a daily challenge's match-3 levels as a map: one circle per level, placed from the
 * challenge's map data and joined by track pieces. A shtick marks the player's place, and reward
 * prefabs sit on reward levels not yet reached. OpenWindow takes the challenge from SetData or the
 * currently playing one, loads its prefabs, builds the map through GenerateMap and starts a
 * countdown. After a match-3 game the shtick animates from the last completed circle to the next;
 * otherwise it is placed at once. LimitScroll keeps scrolling inside a random band sized to the
 * used part of the map, and closing destroys everything built.
 */
using Common;
using DG.Tweening;
using Match3Engine;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIChallengesProgressPopup : UIPopupWindow
{
    private const string PATH_TO_CHALLENGES_PREFABS = "ChallengePrefabs";

    /// <summary>
    /// Entry i describes the track between circle i and circle i+1. Its first digit minus one picks
    /// a sprite from the loaded tracks folder, "l" flips it horizontally and "u" flips it
    /// vertically. For example, "7lu" uses sprite 6 with both flips.
    /// </summary>
    private const string TRACK_MAP = "1,2,3,1l,4,5,6,7,5,7lu,8,9,9u,5u,7lu,8,8lu,7,5l,9l,9lu,8lu,7,5lu,7lu,6lu,5lu,4lu,1u,3lu,2lu";

    /// <summary>
    /// The band for shtick visibility, measured as content Y plus shtick Y. Outside -50 to 700,
    /// LimitScroll hides the shtick.
    /// </summary>
    private const int TOP_LIMIT_Y = 700;
    private const int BOTTOM_LIMIT_Y = -50;

    public UIUpdater timerUpdater;
    public TextMeshProUGUI timerText;
    public ShtickControl shtick;
    public RectTransform content;
    public RectTransform scrollRect;
    public ScrollRect scroll;
    public RectTransform titleImageBGRoot;
    public RectTransform tracksRoot;
    public RectTransform circlesRoot;
    public UIChallengesProgressElement levelImagePrefab;
    public Image bg1;
    public RectTransform bg2;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI overviewText;
    public Gradient bgGradient;
    public GameObject playButton;

    public UIM3TournamentPanel m3TournamentPanel;

    private DailyChallenge _challenge = null;

    private bool _fromMatch3 = false;
    /// <summary>
    /// Offset added to the shtick when it stands on a circle that still shows a reward prefab.
    /// </summary>
    private Vector2 _posFixReward = new Vector2(50f, 0f);
    /// <summary>
    /// Equals _posFixReward only when the window opens from match-3 and the next circle holds a
    /// reward. OnCenterItemCallback uses it when moving the shtick.
    /// </summary>
    private Vector2 _posFixRewardToAnim;

    private GameObject _bgPrefab1;
    private GameObject _bgPrefab2;
    private GameObject _rewardPrefab;
    private UITrackElement _trackPrefab;
    private GameObject _titleBGPrefab;
    private Sprite[] _tracks;

    /// <summary>
    /// Set by EnableShtick(false). While it is true, LimitScroll neither clamps scrolling nor shows
    /// or hides the shtick.
    /// </summary>
    private bool _isWindowClosing = false;

    /// <summary>
    /// Fractions of the scrollable height that bound the content position. GenerateMap picks them
    /// at random.
    /// </summary>
    private float _minSlValue = 0f;
    private float _maxSlValue = 0f;

    /// <summary>
    /// Call before OpenWindow. Without it the currently playing challenge is used. fromM3 selects
    /// the animated shtick move.
    /// </summary>
    public void SetData(DailyChallenge dc, bool fromM3 = false)
    {
        _challenge = dc;
        _fromMatch3 = fromM3;
    }

    private void PrepareResources()
    {
        _bgPrefab1 = ResourceManager.GetResource<GameObject>(PATH_TO_CHALLENGES_PREFABS, _challenge.DCSO.bgPrefabName1);
        _bgPrefab2 = ResourceManager.GetResource<GameObject>(PATH_TO_CHALLENGES_PREFABS, _challenge.DCSO.bgPrefabName2);
        _rewardPrefab = ResourceManager.GetResource<GameObject>(PATH_TO_CHALLENGES_PREFABS, _challenge.DCSO.rewardPrefabName);
        _trackPrefab = ResourceManager.GetResource<UITrackElement>(PATH_TO_CHALLENGES_PREFABS, _challenge.DCSO.trackPrefabName);
        _titleBGPrefab = ResourceManager.GetResource<GameObject>(PATH_TO_CHALLENGES_PREFABS, _challenge.DCSO.titleBGPrefabName);
        // Loads every sprite in the challenge's tracks folder. TRACK_MAP digits index into this
        // array.
        _tracks = Resources.LoadAll<Sprite>($"{PATH_TO_CHALLENGES_PREFABS}/{_challenge.DCSO.tracksFolderName}");
    }

    public override void OpenWindow()
    {
        base.OpenWindow();

        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").HideHUD();

        // _challenge is null after the previous closing has finished, so each opening uses the
        // challenge from SetData or the playing one.
        if (_challenge == null)
        {
            _challenge = MonoSingleton<GameController>.Instance.DailyChallenges.GetCurrentPlayingChallenge();
            if (_challenge == null)
            {
                Debug.LogError("Error, no challenge!!!");
                CloseWindow();
                return;
            }
        }

        _isWindowClosing = false;
        PrepareResources();

        // Without tracks, the track prefab or the reward prefab the map cannot be built, so the
        // window closes at once.
        if (_tracks == null || _trackPrefab == null || _rewardPrefab == null)
        {
            CloseWindow();
            return;
        }

        if (_titleBGPrefab!=null)
        {
            Instantiate(_titleBGPrefab, titleImageBGRoot, false);
        }

        titleText.text = Language.Get(_challenge.DCSO.titleTextKey, "Common");
        overviewText.text = Language.Get(_challenge.DCSO.descriptionTextKey, "Common");

        timerUpdater.StartUpdater(UpdateChTime);

        content.sizeDelta = new Vector2(0, bg1.rectTransform.sizeDelta.y);
        content.anchoredPosition = Vector3.zero;

        bgGradient.bottomColor = _challenge.DCSO.bgBottomGradient;
        bgGradient.topColor = _challenge.DCSO.bgTopGradient;

        if (_bgPrefab1 != null)
        {
            Instantiate(_bgPrefab1, bgGradient.transform, false);
        }

        if (_bgPrefab2 != null)
        {
            Instantiate(_bgPrefab2, bg2, false);
        }

        GenerateMap();

        // The number of unlocked levels. Once it reaches the level count there is nothing left to
        // play, so the play button is hidden.
        int lastCompleteLvl = _challenge.GetCurrentMatch3UnlockCount();

        if (lastCompleteLvl >= _challenge.Match3LevelListLength())
        {
            playButton.SetActive(false);
        }
        else
        {
            playButton.SetActive(true);
        }

        if (_fromMatch3)
        {
            if (lastCompleteLvl > 0)
            {
                // The circle of the last completed level starts with hidden text;
                // OnCenterItemCallback fades it back in.
                UIChallengesProgressElement item = circlesRoot.GetChild(lastCompleteLvl - 1).GetComponent<UIChallengesProgressElement>();
                item.textElement.alpha = 0;
            }

            m3TournamentPanel.ShowPanel(true, false);
        }
        else
        {
            m3TournamentPanel.tGroup.alpha = 0;
        }
    }

    /// <summary>
    /// Called repeatedly by timerUpdater. A negative time means the challenge has ended, so the
    /// play button is hidden and the challenges are refreshed.
    /// </summary>
    private void UpdateChTime()
    {
        int secondsLeft = _challenge.GetSecondsLeft();

        if (secondsLeft >= 0)
        {
            timerText.text = TextUtils.SecondsToText(secondsLeft);
        }
        else
        {
            timerText.text = "---";
            playButton.SetActive(false);
            MonoSingleton<GameController>.Instance.DailyChallenges.UpdateChallenges();
        }
    }

    private void GenerateMap()
    {
        int pieceCount = _challenge.Match3LevelListLength();
        int lastCompleteLvl = _challenge.GetCurrentMatch3UnlockCount();

        string[] ids = TRACK_MAP.Split(',');

        int roomCount = Mathf.Min(_challenge.DCSO.map.Length, pieceCount);

        List<int> rewardLevels = _challenge.GetRewardLevels();
        Vector3 scaleFlipX = new Vector3(-1f, 1f, 1f);
        Vector3 scaleFlipY = new Vector3(0, -1f, 1f);

        _posFixRewardToAnim = Vector2.zero;

        // The scroll band is the share of the map in use, placed at random. With a 20-entry map
        // and 10 levels, sliderVal is 0.5, _minSlValue falls between 0 and 0.5, and _maxSlValue is
        // 0.5 higher.
        float sliderVal = (float)roomCount / _challenge.DCSO.map.Length;

        _minSlValue = UnityEngine.Random.Range(0f, 1f - sliderVal);
        _maxSlValue = _minSlValue + sliderVal;

        for (int i = 0; i < roomCount; ++i)
        {
            var circle = Instantiate(levelImagePrefab, circlesRoot, false);
            circle.name = "circle" + i;
            circle.textElement.text = (i+1).ToString();
            if (circle.textElement.alpha < 1f)
            {
                circle.textElement.alpha = 1;
            }
            var circleRt = circle.GetComponent<RectTransform>();
            circleRt.anchoredPosition = _challenge.DCSO.map[i].circlePos;

            bool isPassed = (i < lastCompleteLvl);
            circle.UpdateElement(isPassed);
            // Places the view and the shtick. On a normal opening they go to the next level's
            // circle, whose number is hidden. From match-3 they go to the last completed circle,
            // which MoveAnim then leaves. When the unlock count equals the level count, that last
            // circle's number is hidden too.
            if (lastCompleteLvl >= 0)
            {
                 int indexForUnlock = lastCompleteLvl - 1;
                if (i == lastCompleteLvl && !_fromMatch3)
                {
                    CenterToItem(_challenge.DCSO.map[lastCompleteLvl].circlePos, 1f);
                    shtick.MoveShtickImmediately(_challenge.DCSO.map[lastCompleteLvl].circlePos);
                    circle.textElement.gameObject.SetActive(false);
                }
                else if (i == indexForUnlock)
                {
                    CenterToItem(_challenge.DCSO.map[indexForUnlock].circlePos, 1f);
                    shtick.MoveShtickImmediately(_challenge.DCSO.map[indexForUnlock].circlePos);
                    if (_challenge.Match3LevelListLength() == lastCompleteLvl)
                    {
                        circle.textElement.gameObject.SetActive(false);
                    }
                }
            }

            // если есть реварды то обработать их
            if (rewardLevels != null && rewardLevels.Contains(i + 1))
            {
                // Reward level numbers are 1-based, so circle i matches level i+1. A passed reward
                // circle drops its reward prefab, while one not yet reached shows it.
                circle.SetLevelNum(i + 1);

                if (isPassed)
                {
                    circle.SetRewardToggle(false);
                }
                else
                {
                    circle.SetRewardToggle(true, _rewardPrefab);

                    // The next circle holds a reward, so the shtick is shifted by _posFixReward:
                    // right away, or during MoveAnim when the window opens from match-3.
                    if (lastCompleteLvl == i)
                    {
                        if (!_fromMatch3)
                        {
                            shtick.MoveShtickImmediately(_challenge.DCSO.map[lastCompleteLvl].circlePos + _posFixReward);
                        }
                        else
                        {
                            _posFixRewardToAnim = _posFixReward;
                        }
                    }
                }
            }
            else
            {
                circle.SetRewardToggle(false);
            }

            //теперь дорожки
            if (i < roomCount - 1)
            {
                // One track joins each pair of neighbouring circles, so the last circle gets none.
                // ids[i] describes the track leaving circle i.
                string id = ids[i];
                int numL = int.Parse(id[0].ToString()) - 1;

                UITrackElement track = Instantiate(_trackPrefab, tracksRoot, false);
                track.name = "track" + i;
                var rt = track.GetComponent<RectTransform>();
                rt.anchoredPosition = _challenge.DCSO.map[i].trackPos;

                track.SetTrack(_tracks[numL], _tracks[numL]);

                if (id.Contains("l"))
                {
                    track.FlipTrack(scaleFlipX);
                }
                if (id.Contains("u"))
                {
                    // scaleFlipY has an x of 0, so the new scale takes its x from the track's
                    // current localScale.x and sets y to -1.
                    track.FlipTrack(scaleFlipY + new Vector3(track.TrackTr().localScale.x, 0f, 0f));
                }
            }
        }
    }

    private void MoveAnim()
    {
        // Runs once the window is open after a match-3 game. pos is the unlock count, which is
        // also the index of the next circle.
        int pos = (_challenge.GetCurrentMatch3UnlockCount());
        // The circles are those GenerateMap built: one per level, as far as the map reaches.
        int roomCount = Mathf.Min(_challenge.DCSO.map.Length, _challenge.Match3LevelListLength());

        // With pos 3 and 10 circles, the view centres on circle 3 and OnCenterItemCallback moves
        // the shtick there. With pos 10 every level is done, so the view and the shtick stay on
        // circle 9.
        if (pos > 0)
        {
            if (pos < roomCount)
            {
                CenterToItem(_challenge.DCSO.map[pos].circlePos, 1f, () => OnCenterItemCallback(pos));
            }
            else if (pos == roomCount)
            {
                CenterToItem(_challenge.DCSO.map[pos - 1].circlePos, 1f);
                shtick.MoveShtickImmediately(_challenge.DCSO.map[pos - 1].circlePos);
            }
        }
    }

    /// <summary>
    /// _challenge is checked because the window may have closed, which clears it, before the
    /// centring tween finished.
    /// </summary>
    private void OnCenterItemCallback(int pos)
    {
        if (_challenge == null)
            return;

        shtick.MoveShtick(_challenge.DCSO.map[pos].circlePos + _posFixRewardToAnim, 1f);

        // The circle being entered loses its number, and the completed circle before it gets its
        // number back.
        if (pos < circlesRoot.childCount)
        {
            UIChallengesProgressElement oldItem = circlesRoot.GetChild(pos).GetComponent<UIChallengesProgressElement>();
            oldItem.textElement.DOFade(0f, 1f);

            UIChallengesProgressElement newItem = circlesRoot.GetChild(pos - 1).GetComponent<UIChallengesProgressElement>();
            newItem.textElement.DOFade(1f, 1f);
        }
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").ShowHUD();
        timerUpdater.StopUpdater();
        EnableShtick(false);
        _fromMatch3 = false;
    }

    public override void OnWindowStateChanged()
    {
        base.OnWindowStateChanged();
        // When Opened, this starts the shtick's move or its idle play. When Closed, it destroys
        // every instantiated child and forgets the challenge, so the next opening rebuilds
        // everything.
        if (CurrentState == WindowState.Opened)
        {
            if (_fromMatch3)
            {
                MoveAnim();
            }
            else
            {
                shtick.PlayShtickAI();
            }
        }
        else if (CurrentState == WindowState.Closed)
        {
            foreach (RectTransform rt in titleImageBGRoot)
            {
                Destroy(rt.gameObject);
            }

            foreach (RectTransform rt in bg1.rectTransform)
            {
                Destroy(rt.gameObject);
            }

            foreach (RectTransform rt in bg2)
            {
                Destroy(rt.gameObject);
            }

            foreach (RectTransform rt in tracksRoot)
            {
                Destroy(rt.gameObject);
            }

            foreach (RectTransform rt in circlesRoot)
            {
                Destroy(rt.gameObject);
            }

            _challenge = null;
        }
    }

    public void OpenStartMatch3Window()
    {
        if (_challenge == null)
        {
            return;
        }

        // Order matters here. The level sequence, the Progress state and the end time are stored
        // while _challenge is still set. Then the window closes, the garden event queue moves on
        // and match-3 starts.
        int[] levels = _challenge.GetMatch3Levels(true);
        MonoSingleton<LevelLoadController>.Instance.SetLevelSequence(LevelSequenceMod.DailyChallangeMode, levels, 
            _challenge.Match3LevelListLength(), _challenge.DCSO.match3BG);
        _challenge.CurrentState = DailyChallengeState.Progress;
        _challenge.SaveEndTime();
        CloseWindow();
        MonoSingleton<GameController>.Instance.GardenSceneGameEventsQueue.TryDequeueCurrentWindow();
        MonoSingleton<SceneLoader>.Instance.TryStartMatch3();
    }

    public void LimitScroll(Vector2 value)
    {
        if (!_isWindowClosing)
        {
            // lastPos is minus the scrollable height, and content Y is clamped between lastPos *
            // _maxSlValue and lastPos * _minSlValue. With content 3000 high, a viewport 1000 high,
            // min 0.2 and max 0.7, Y stays within -1400 to -400.
            float lastPos = -(content.sizeDelta.y - scrollRect.sizeDelta.y);

            float limitedPos = Mathf.Clamp(content.anchoredPosition.y, lastPos * _maxSlValue, lastPos * _minSlValue);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, limitedPos);

            float currentY = content.anchoredPosition.y + shtick.GetRectTr().anchoredPosition.y;

            shtick.gameObject.SetActive(!(currentY < BOTTOM_LIMIT_Y || currentY > TOP_LIMIT_Y));
        }
    }

    public void CenterToItem(Vector2 obj, float duration, TweenCallback onComplete = null)
    {
        // Scrolls so the point sits in the middle of the viewport. A circle at y 1500 in a
        // viewport 1000 high gives a content Y of -1000.
        float objPos = -(obj.y - scrollRect.sizeDelta.y / 2);
        content.DOAnchorPosY(objPos, duration).OnComplete(() => onComplete?.Invoke());
    }

    public void OpenRewardInfo(int levelNum)
    {
        if (_challenge == null)
            return;

        UIChallengeRewardPopUp rewUI = UIMainController.Instance.GetWindow<UIChallengeRewardPopUp>("ChallengeRewardPopup");
        ChallengeRewardData reward = _challenge.GetRewardByLevelNumber(levelNum);
        // The preview reward is built from the level's reward data and shown in info mode. The
        // shtick stays off until that popup closes.
        BaseReward bReward = BaseReward.CreateRewardByType(reward.type, reward.amount, reward.reqName, reward.additionalName);
        rewUI.SetData(_challenge, reward, bReward, true);
        EnableShtick(false);
        rewUI.OpenWindow();
    }

    public void EnableShtick(bool status)
    {
        // Turning the shtick off also marks the window as closing, which turns off LimitScroll.
        _isWindowClosing = !status;
        shtick.gameObject.SetActive(status);

        if (status)
        {
            shtick.PlayShtickAI();
        }
        else
        {
            shtick.StopShtickAI();
        }
    }

}
