using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// The match-3 HUD: the level label, moves or time, the goals, the energy bar, the collect panel of the
    /// finish, and the popups shown over the board.
    /// </summary>
    public class HUDController : MonoSingleton<HUDController>
    {
        public TMP_Text coinsCountTextElement;
        public TMP_Text starsCounterTextElement;
        [SerializeField] private EnergyBar energyBar;
        [SerializeField] private ProgressPanel progressPanel;

        [NonSerialized] public bool secondary;
        [NonSerialized] public bool hiddenEnergyBar;

        public string LevelLabel { get; private set; }
        public int MovesCount { get; private set; }
        public float TimeLeft { get; private set; }
        public bool TimeLimitMode { get; private set; }
        public bool ShufflePopupShown { get; private set; }
        public Dictionary<string, KeyValuePair<int, int>> Tasks { get; private set; }
        public readonly Dictionary<int, int> CollectPanel = new Dictionary<int, int>();

        /// <summary>The goals as shown: collected and needed, by item id.</summary>
        public readonly Dictionary<int, KeyValuePair<int, int>> Goals = new Dictionary<int, KeyValuePair<int, int>>();

        public void SetGoal(int id, int collected, int need)
        {
            Goals[id] = new KeyValuePair<int, int>(collected, need);
        }

        public ProgressPanel ProgressPanel
        {
            get { return progressPanel; }
        }

        public EnergyBar GetEnergyBar()
        {
            return energyBar;
        }

        public void ResetToInitialState()
        {
            LevelLabel = "";
            ShufflePopupShown = false;
            hiddenEnergyBar = false;
            SetScore(0, 0);
            CollectPanel.Clear();
            Goals.Clear();
        }

        public void SetNoLevelNum()
        {
            LevelLabel = "";
        }

        public void SetLevelNum(int num)
        {
            LevelLabel = "Level " + num;
        }

        public void SetSeqLevelNum(int seqNum, int seqLength)
        {
            LevelLabel = seqNum + "/" + seqLength;
        }

        public void SetInfLevelNum()
        {
            LevelLabel = "Endless";
        }

        public void SetMovesCount(int count)
        {
            MovesCount = count;
        }

        public void SetTimeLeft(float time)
        {
            TimeLeft = time;
        }

        public void SetTimeLimitMode(bool timed)
        {
            TimeLimitMode = timed;
        }

        public void HideAlice(bool hide)
        {
        }

        public void HideInventory()
        {
        }

        public void ShowHUD()
        {
        }

        public void ShowShufflePopup()
        {
            ShufflePopupShown = true;
        }

        public void HideShufflePopup()
        {
            ShufflePopupShown = false;
        }

        public void HideEnergyBar()
        {
            hiddenEnergyBar = true;
        }

        public void EnablePauseButton()
        {
        }

        public void RefreshFinishButtonStatus(bool show)
        {
        }

        public void LockUpdateProgress(bool locked)
        {
        }

        public void ShowTaskPanel(int levelNum, Dictionary<string, KeyValuePair<int, int>> tasks)
        {
            Tasks = tasks;
        }

        /// <summary>The booster buttons as shown: how many of each the player has, -1 for a locked one.</summary>
        public readonly Dictionary<BoosterType, int> BoosterButtons = new Dictionary<BoosterType, int>();

        /// <summary>The boosters used on the board during a level; the others are chosen before it.</summary>
        public static readonly BoosterType[] InLevelBoosters = { BoosterType.Hammer, BoosterType.Swap };

        public void RefreshBoosterButtons()
        {
            var game = MonoSingleton<GameController>.Instance;
            foreach (var type in InLevelBoosters)
                BoosterButtons[type] = game.IsBoosterLocked(type) ? -1 : game.GetBoosterCount(type);
            var swap = SessionAssistant.logic ? SessionAssistant.logic.GetComponent<BoosterSwap>() : null;
            if (swap && !game.IsBoosterSelected(BoosterType.Swap))
                swap.enabled = false;
        }

        /// <summary>
        /// A booster button of the HUD: an open booster the player has is chosen (the swap booster is armed), and
        /// chosen again it is let go.
        /// </summary>
        public void OnBoosterButtonClick(BoosterType type)
        {
            var game = MonoSingleton<GameController>.Instance;
            if (game.IsBoosterLocked(type) || game.GetBoosterCount(type) <= 0)
                return;
            if (game.IsBoosterSelected(type))
                game.DeselectBooster(type);
            else
                game.SelectBooster(type);
            if (type == BoosterType.Swap && SessionAssistant.logic)
                SessionAssistant.logic.GetComponent<BoosterSwap>().enabled = game.IsBoosterSelected(type);
            if (type == BoosterType.Hammer && !game.IsBoosterSelected(type))
                MonoSingleton<ControlAssistant>.Instance.UnlockSwap();
            RefreshBoosterButtons();
        }
        /// <summary>The energy meter: its energy and how full it is, 0 to 1.</summary>
        public void SetScore(int energy, float fill)
        {
            Energy = energy;
        }

        public int Energy { get; private set; }

        public void ShowExplosionChainPopup(Vector3 pos, int length)
        {
        }

        public Vector3? GetCollectPanelSlotPos(UIMainScreen.SlotType slot)
        {
            return GetCollectPanelSlotPos((int)slot);
        }

        /// <summary>Where the collect panel's slot is, for items flying to it.</summary>
        public Vector3? GetCollectPanelSlotPos(int slotId)
        {
            return progressPanel.GetSlot(slotId).endPointForAnim.position;
        }

        public void SetCollectPanelSlotData(int slotId, int value)
        {
            CollectPanel[slotId] = value;
        }

        public void SetCollectPanelSlotData(int slotId, int value, int need)
        {
            CollectPanel[slotId] = value;
        }

        public void AddSlotToCollectPanel(int slotId)
        {
            CollectPanel[slotId] = 0;
        }

        public void ResetProgress()
        {
            CollectPanel.Clear();
        }
    }

    /// <summary>The energy meter: full, it brings a rainbow onto the board.</summary>
    public class EnergyBar : MonoBehaviour
    {
        public ParticleSystem bubblesPS;

        public bool IsX3ScoreActive { get; set; }

        public bool Filled { get; private set; }

        public void PlayFilledAnim()
        {
            Filled = true;
        }

        public void StopFilledAnim()
        {
            Filled = false;
        }

        public void HideRainbow()
        {
            Filled = false;
        }

        /// <summary>Where the meter's rainbow starts its flight to the board.</summary>
        public Vector3 GetChipBornPos()
        {
            return bubblesPS.transform.position;
        }

        public void PlayRefreshAnim()
        {
        }

        public void SetX3Score(bool active)
        {
            IsX3ScoreActive = active;
        }
    }

    /// <summary>The panel the finish counts the leftover moves and coins on.</summary>
    public class ProgressPanel : MonoBehaviour
    {
        public ParticleSystem particle;
        public RectTransform movesCountRoot;

        private readonly Dictionary<int, ProgressSlot> _slots = new Dictionary<int, ProgressSlot>();

        public int MovesCount { get; private set; }

        /// <summary>The panel's slot of an item kind, made on first use.</summary>
        public ProgressSlot GetSlot(int slotId)
        {
            ProgressSlot slot;
            if (!_slots.TryGetValue(slotId, out slot) || !slot)
            {
                var go = new GameObject("Slot " + slotId);
                go.transform.SetParent(transform, false);
                slot = go.AddComponent<ProgressSlot>();
                slot.endPointForAnim = (RectTransform)go.transform;
                _slots[slotId] = slot;
            }
            return slot;
        }

        public void SetMovesCount(int count)
        {
            MovesCount = count;
        }
    }

    public class ProgressSlot : MonoBehaviour
    {
        public RectTransform endPointForAnim;
    }

    public class UIMainScreen
    {
        public enum SlotType
        {
            Coins,
            Stars
        }
    }
}
