/*
 * Moves the app between the garden scene and a match-3 board, and chooses which level gets built.
 * StartMatch3Game pauses and hides the garden systems, opens the match-3 windows and pools, then
 * picks a level according to SequenceMode. EndMatch3Game undoes those steps. In sequence modes,
 * SetLevelSequence must run first to store the level array and total length. The sequence loaders
 * then only set LoadedLevelNum and open the task window, and the board itself is built through
 * LoadLevel or LoadCurrLevel. GetFieldData parses level XML and caches the last level in
 * currFieldData; CreateLevel and GetLevelTasks both read through it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Analytics;
using Assets.Scripts.Cutscene;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Match3Engine
{
    /// <summary>
    /// A scene-persistent singleton that owns the match-3 level selection state: the sequence
    /// position, the last loaded level number, and the cached parsed level with its balance entry.
    /// </summary>
    public class LevelLoadController : MonoSingleton<LevelLoadController>
    {
        #region Properties

        /// <summary>
        /// The last level parsed by GetFieldData. Its LevelId is the cache key, so in-place edits
        /// carry over to later requests for the same level.
        /// </summary>
        public Match3Level.FieldData currFieldData;
        /// <summary>
        /// Set only when GetFieldData parses a level. A cache hit leaves it as it was from that
        /// earlier parse.
        /// </summary>
        public Match3Level.LevelBalance currLevelBalance;

        public LevelSequenceMod SequenceMode { get; set; }

        public Match3Type Match3Type { get; set; }

        /// <summary>
        /// A 1-based position in the whole sequence. It can start above 1 when _levelSequence holds
        /// only the last entries of a longer run.
        /// </summary>
        public int CurrSequenceNum { get; set; }

        /// <summary>
        /// The total sequence length. _levelSequence may be shorter and then holds only the final
        /// entries.
        /// </summary>
        public int CurrSequenceLength { get; private set; }
        public int LoadedLevelNum { get; private set; }

        public ABLevelData ABLevelData { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// The level numbers for DailyChallangeMode. Index 0 maps to position CurrSequenceLength -
        /// Length + 1.
        /// </summary>
        private int[] _levelSequence;
        private Match3Level.LevelsBalance _levelsBalance;

        #endregion

        [SerializeField]public int[] debugLevelSequence;
		[SerializeField]public string match3BG;
		public GameObject match3GameObject;
        /// <summary>
        /// The callback passed to LoadFUELevel. OnFUELevelCompeted invokes it once and then drops
        /// it.
        /// </summary>
        private Action<bool> _onComplete;

        protected override void Init()
        {
            base.Init();
            // Keeps the controller alive across the GardenScene/Match3Scene switches that
            // StartMatch3Game and EndMatch3Game trigger.
            DontDestroyOnLoad(this);
        }

        #region Game Controll

        /// <summary>
        /// The order matters here. Garden systems are paused and hidden before the match-3 root and
        /// windows open, and pools are prepared before StartMatch3 may build the first field.
        /// </summary>
        public void StartMatch3Game()
        {
            MonoSingleton<GameController>.Instance.isMatch3Mode = true;

            ActionManager.Instance.Pause(true);
            MonoSingleton<GameController>.Instance.Characters.DisableCharacters(true);
            MonoSingleton<GameController>.Instance.GetMainCamera().gameObject.SetActive(false);
            MonoSingleton<GameController>.Instance.Locations.UnloadAllLocationBundles();
            LocationAssetsHolder.Instance.gameObject.SetActive(false);
            PathfinderManager.Instance.gameObject.SetActive(false);

            var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            gameWindow.HideHUD();
            gameWindow.ShowHideIcons(false);

            // Flagging a cutscene as open while match-3 runs; EndMatch3Game clears it again.
            ActionManager.Instance.IsCutSceneOpen = true;

            MonoSingleton<GameController>.Instance.GardenSceneGameEventsQueue.IsActive = false;

            match3GameObject.SetActive(true);

            UIMainController.Instance.GetWindow<UIMatch3Window>("Match3Window").OpenWindow();
            UIMainController.Instance.GetWindow<Match3PopupsRootWindow>("Match3PopupsRoot").OpenWindow();

            MonoSingleton<SceneLoader>.Instance.SceneManagerOnActiveSceneChanged("GardenScene", "Match3Scene");
            MonoSingleton<AudioAssistant>.Instance.PlayMusic("Menu");

            MonoSingleton<SessionAssistant>.Instance.CanMatchingBombs(true);
            MonoSingleton<PoolManager>.Instance.InitPools();
            MonoSingleton<PoolManager>.Instance.Precache();

            StartMatch3();
        }

        /// <summary>
        /// Tears down the board and session first, then restores the garden in roughly the reverse
        /// order of StartMatch3Game. Resetting SequenceMode to None means the next start loads the
        /// progression level unless SetLevelSequence or LoadFUELevel is called again.
        /// </summary>
        public void EndMatch3Game()
        {
            MonoSingleton<GameController>.Instance.isMatch3Mode = false;
            MonoSingleton<SessionAssistant>.Instance.DeInitialize();
            FUEController.StopTutor();

            match3GameObject.SetActive(false);
			MonoSingleton<FieldAssistant>.Instance.RemoveFieldImmediately();

            // Zeroing the counters makes IsSequenceModeSequence false once SequenceMode is also
            // reset below.
            CurrSequenceNum = 0;
            CurrSequenceLength = 0;

            var match3Window = UIMainController.Instance.GetWindow<UIMatch3Window>("Match3Window");
            // The windows may not exist, so the close calls are guarded by null checks, unlike the
            // GameUI window.
            if (match3Window != null)
            {
                match3Window.CloseWindow();
            }

            var match3PopupsWindow = UIMainController.Instance.GetWindow<Match3PopupsRootWindow>("Match3PopupsRoot");
            if (match3PopupsWindow != null)
            {
                match3PopupsWindow.CloseWindow();
            }

            var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            gameWindow.ShowHUD();
            gameWindow.ShowHideIcons(true);
            
            ActionManager.Instance.IsCutSceneOpen = false;
            
            gameWindow.UpdateElements();

            MonoSingleton<GameController>.Instance.GardenSceneGameEventsQueue.IsActive = true;

            LocationAssetsHolder.Instance.gameObject.SetActive(true);
            PathfinderManager.Instance.gameObject.SetActive(true);
            MonoSingleton<GameController>.Instance.GetMainCamera().gameObject.SetActive(true);
            MonoSingleton<GameController>.Instance.Characters.EnableCharacters(true);

            ActionManager.Instance.Pause(false);

            MonoSingleton<AudioAssistant>.Instance.StopMusic();
            MonoSingleton<SceneLoader>.Instance.SceneManagerOnActiveSceneChanged("Match3Scene", "GardenScene");

            SequenceMode = LevelSequenceMod.None;
            MonoSingleton<PoolManager>.Instance.ClearPools();
        }

        #endregion

        #region Level Controll

        /// <summary>
        /// Picks the level by mode. None uses the player's progression level and FUEMode uses the
        /// number stored by LoadFUELevel; both build the board immediately. The two sequence modes
        /// only select a level and open the task window.
        /// </summary>
        private void StartMatch3()
        {
            // The value is captured by the delayed lambdas below, so it must hold the loaded
            // number when they fire 0.5 s later.
            var levelNum = 1;
            switch (SequenceMode)
            {
                case LevelSequenceMod.None:
                    levelNum = MonoSingleton<GameController>.Instance.GetMatch3Level();
                    LoadLevel(levelNum);
                    // Initialise the TasksPanel after all the pre-battle windows are gone
					InvokeHelper.Invoke(() => MonoSingleton<HUDController>.Instance.ShowTaskPanel(levelNum, GetLevelTasks(levelNum)), 0.5f);
                    break;
                case LevelSequenceMod.FUEMode:
                    levelNum = LoadedLevelNum;
                    LoadLevel(levelNum);
                    // Initialise the TasksPanel after all the pre-battle windows are gone
					InvokeHelper.Invoke(() => MonoSingleton<HUDController>.Instance.ShowTaskPanel(levelNum, GetLevelTasks(levelNum)), 0.5f);
                    break;
                case LevelSequenceMod.DailyChallangeMode:
                    // The guard keeps GetSeqFirstLevelNum from reading a null or empty
                    // _levelSequence, for example after SetLevelSequence returned early on an
                    // empty array.
                    if (_levelSequence != null && _levelSequence.Length > 0)
                    {
                        LoadLevelFromSequence(GetSeqFirstLevelNum());
                    }
                    break;
                case LevelSequenceMod.InfinityMode:
                    LoadLevelFromSequenceTournament(GetRandomLevel());
                    break;
            }

            // In Production the force-finish button is always off. Elsewhere it needs both
            // DebugMode and enableM3ForceFinishButton.
            if (ResourceManager.GetGeneralSettings().environment == GeneralSettings.Environment.Production)
            {
                MonoSingleton<HUDController>.Instance.RefreshFinishButtonStatus(false);
            }
            else
            {
                MonoSingleton<HUDController>.Instance.RefreshFinishButtonStatus(ResourceManager.GetGeneralSettings().DebugMode && ResourceManager.GetGeneralSettings().enableM3ForceFinishButton);
            }
        }

        /// <summary>
        /// Sets the mode even when the sequence is empty, but returns before replacing the stored
        /// array, so earlier sequence state stays. For example, sequence {12,15,20} with seqLenght
        /// 5 stores the last three entries of a five-level run and sets CurrSequenceNum to 3.
        /// </summary>
        public void SetLevelSequence(LevelSequenceMod mod, int[] sequence, int seqLenght, string customMatch3BG = null)
        {
            SequenceMode = mod;
            // Cleared on every call, so a custom background survives only when DailyChallangeMode
            // passes one again.
            match3BG = string.Empty;
            if (sequence.Length == 0) return;

            switch (SequenceMode)
            {
                case LevelSequenceMod.DailyChallangeMode:
                    _levelSequence = sequence;
                    CurrSequenceLength = seqLenght;
                    CurrSequenceNum = GetSeqFirstLevelNum();
                    match3BG = customMatch3BG;
                    break;

                // InfinityMode keeps no array; levels come from GetRandomLevel on each load.
                case LevelSequenceMod.InfinityMode:
                    _levelSequence = null;
                    CurrSequenceLength = 0;
                    CurrSequenceNum = 0;
                    break;
            }
        }

        /// <summary>
        /// Returns true for DailyChallangeMode, InfinityMode and any other value besides None and
        /// FUEMode.
        /// </summary>
        public bool IsSequenceModeSequence()
        {
            return SequenceMode != LevelSequenceMod.None && SequenceMode != LevelSequenceMod.FUEMode;
        }

        /// <summary>
        /// Complete once CurrSequenceNum reaches CurrSequenceLength. With the zeros that
        /// SetLevelSequence stores for InfinityMode, 0 &lt; 0 fails and this returns true.
        /// </summary>
        public bool IsSequenceComplete()
        {
            return IsSequenceModeSequence() && !(CurrSequenceNum < CurrSequenceLength);
        }

        /// <summary>
        /// In DailyChallangeMode this returns false after the last position, because
        /// LoadLevelFromSequence rejects num &gt; CurrSequenceLength.
        /// </summary>
        public bool LoadNextLevelFromSequence()
        {
            if (SequenceMode == LevelSequenceMod.InfinityMode)
            {
                return LoadLevelFromSequenceTournament(GetRandomLevel());
            }
            return LoadLevelFromSequence(CurrSequenceNum + 1);
        }

        private int GetRandomLevel()
        {
            return MonoSingleton<GameController>.Instance.GetRandomM3Level();
        }

        public bool RestartLevelSequence()
        {
            return LoadLevelFromSequence(GetSeqFirstLevelNum());
        }

        /// <summary>
        /// Converts the stored tail into a 1-based position. For example, length 5 with a 3-entry
        /// array gives 5 - 3 + 1 = 3.
        /// </summary>
        public int GetSeqFirstLevelNum()
        {
            return CurrSequenceLength - _levelSequence.Length + 1;
        }

        /// <summary>
        /// Accepts 1..CurrSequenceLength in a sequence mode. A num below the first stored position
        /// yields a negative array index.
        /// </summary>
        public bool LoadLevelFromSequence(int num)
        {
            if (IsSequenceModeSequence() && num > 0 && num <= CurrSequenceLength)
            {
                CurrSequenceNum = num;
                // Maps the position to an array index. With length 5, three entries and num 4, the
                // index is 4 - 1 - (5 - 3) = 1, which picks the second stored level.
                LoadedLevelNum = _levelSequence[CurrSequenceNum - 1 - (CurrSequenceLength - _levelSequence.Length)];

                var tasksWindowAdvanced = UIMainController.Instance.GetWindow<UIMatch3TaskAdvancedWindow>("TasksForLevelAdvanced");
                tasksWindowAdvanced.OpenWindowSequence();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Only records the level and callback. The board is built when StartMatch3 later runs in
        /// FUEMode and calls LoadLevel with LoadedLevelNum.
        /// </summary>
        public bool LoadFUELevel(int levelNum, Action<bool> onComplete = null)
        {
            SequenceMode = LevelSequenceMod.FUEMode;
            LoadedLevelNum = levelNum;
            _onComplete = onComplete;

            return true;
        }

        /// <summary>
        /// Clearing after the call prevents a second completion from reaching the same callback.
        /// </summary>
        public void OnFUELevelCompeted(bool res)
        {
            if (_onComplete != null)
                _onComplete(res);
            _onComplete = null;
        }

        /// <summary>
        /// Ignored outside InfinityMode. CurrSequenceNum is left unchanged, so progress is not
        /// counted here.
        /// </summary>
        public bool LoadLevelFromSequenceTournament(int levelNum)
        {
            if (SequenceMode == LevelSequenceMod.InfinityMode)
            {
                LoadedLevelNum = levelNum;

                var tasksWindowAdvanced = UIMainController.Instance.GetWindow<UIMatch3TaskAdvancedWindow>("TasksForLevelAdvanced");
                tasksWindowAdvanced.OpenWindowSequence();

                return true;
            }
            return false;
        }

        public void LoadCurrLevel()
        {
            LoadLevel(LoadedLevelNum);
        }

        /// <summary>
        /// LoadedLevelNum is set before the field is built, so it changes even when GetFieldData
        /// returns null and CreateLevel does nothing. The session still starts either way.
        /// </summary>
        public void LoadLevel(int levelNum)
        {
            LoadedLevelNum = levelNum;

            CreateLevel(GetFieldData(levelNum));

            MonoSingleton<SessionAssistant>.Instance.StartSession(levelNum);
        }

		/// <summary>
		/// A null fieldData returns silently. Otherwise the spawn chip set is rebuilt from the
		/// level's fruit probabilities before FieldAssistant creates the field.
		/// </summary>
		public void CreateLevel(Match3Level.FieldData fieldData)
		{
			if( fieldData == null ) return;

			FixLevelTasks(fieldData);

			var field = new Field(fieldData.width, fieldData.height);

			// fill spawn chip's cumulative propabilities
			ChipSet.Clear();
			foreach( var fruits in fieldData.fruits )
			{
				ChipSet.AddChip(fruits.num, fruits.probability);
			}

			MonoSingleton<FieldAssistant>.Instance.CreateField(field, fieldData);
		}

        public Dictionary<string, KeyValuePair<int, int>> GetCurrLevelTasks()
        {
            return GetLevelTasks(LoadedLevelNum);
        }

        /// <summary>
        /// Levels beyond playableLevelsLimit report -1 without loading any XML.
        /// </summary>
        public int GetLevelComplexity(int levelNum)
        {
            if(levelNum > ResourceManager.GetGameSettings().playableLevelsLimit)
            {
                return -1;
            }
            return GetFieldData(levelNum).complexity;
        }

        /// <summary>
        /// Builds a map from localized goal text to a pair of item or colour id and target count,
        /// in a fixed goal order. Each goal must localize to a distinct key, since Dictionary.Add
        /// throws on a repeat. A missing level yields an empty map, while a level with no goals
        /// yields null.
        /// </summary>
        public Dictionary<string, KeyValuePair<int, int>> GetLevelTasks(int levelNum)
        {
            var fieldData = GetFieldData(levelNum);
            var tasks = new Dictionary<string, KeyValuePair<int, int>>();
            if (fieldData == null) return tasks;

            FixLevelTasks(fieldData);

            if (fieldData.photoFragment != null && !string.IsNullOrEmpty(fieldData.photoFragment.photoId))
            {
                tasks.Add(LocalizationUtils.GetPluralized("CollectGnome", "Match3", 1), new KeyValuePair<int, int>((int)CollectItemId.Photo, 1));
            }

            if (fieldData.turtleGoal != null)
                tasks.Add(LocalizationUtils.GetPluralized("CollectTurtle", "Match3", fieldData.turtleGoal.count), new KeyValuePair<int, int>((int)CollectItemId.Turtle, fieldData.turtleGoal.count));

            if (fieldData.bubbleGoal != null)
                tasks.Add(LocalizationUtils.GetPluralized("CollectBubble", "Match3", fieldData.bubbleGoal.count), new KeyValuePair<int, int>((int)CollectItemId.Bubble, fieldData.bubbleGoal.count));
            if (fieldData.snailGoal != null)
                tasks.Add(LocalizationUtils.GetPluralized("CollectSnail", "Match3", fieldData.snailGoal.count), new KeyValuePair<int, int>((int)CollectItemId.Snail, fieldData.snailGoal.count));

            if (fieldData.fruitsBasketGoal != null)
                tasks.Add(LocalizationUtils.GetPluralized("CollectBasket", "Match3", fieldData.fruitsBasketGoal.count), new KeyValuePair<int, int>((int)CollectItemId.Basket, fieldData.fruitsBasketGoal.count));


            if (fieldData.jam != null)
                tasks.Add(LocalizationUtils.GetPluralized("CollectJam", "Match3", fieldData.jam.total), new KeyValuePair<int, int>((int)CollectItemId.Jam, fieldData.jam.total));

            if (fieldData.goal1 != null)
                tasks.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fieldData.goal1.colorId], "Match3", fieldData.goal1.count), new KeyValuePair<int, int>(fieldData.goal1.colorId, fieldData.goal1.count));

            if (fieldData.goal2 != null)
                tasks.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fieldData.goal2.colorId], "Match3", fieldData.goal2.count), new KeyValuePair<int, int>(fieldData.goal2.colorId, fieldData.goal2.count));

            if (fieldData.goal3 != null)
                tasks.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fieldData.goal3.colorId], "Match3", fieldData.goal3.count), new KeyValuePair<int, int>(fieldData.goal3.colorId, fieldData.goal3.count));

            // Honey is added with a count of 0.
            if (fieldData.yogurt != null)
                tasks.Add(Language.Get("ClearHoney", "Match3"), new KeyValuePair<int, int>((int)CollectItemId.Honey, 0));

            if (fieldData.lizardSettings != null)
                tasks.Add(LocalizationUtils.GetPluralized("CollectLizards", "Match3", fieldData.lizardSettings.squidLevelTarget), new KeyValuePair<int, int>((int)CollectItemId.Lizard, fieldData.lizardSettings.squidLevelTarget));

            if (fieldData.starGoal1 != null)
                tasks.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fieldData.starGoal1.colorId], "Match3", fieldData.starGoal1.count), new KeyValuePair<int, int>(fieldData.starGoal1.colorId, fieldData.starGoal1.count));

            if (fieldData.starGoal2 != null)
                tasks.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[fieldData.starGoal2.colorId], "Match3", fieldData.starGoal2.count), new KeyValuePair<int, int>(fieldData.starGoal2.colorId, fieldData.starGoal2.count));

            var coinCount = 0;
            // Counts every cell whose mud string contains "coins" as one ground target. For
            // example, four such cells give a Ground goal of 4.
            foreach (var line in fieldData.lines)
            {
                foreach (var cell in line.cells)
                {
                    if (string.IsNullOrEmpty(cell.mud) == false && cell.mud.Contains("coins"))
                    {
                        coinCount++;
                    }
                }
            }
            if (coinCount > 0)
            {
                tasks.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_CHIP_LOC[(int)CollectItemId.Ground], "Match3", coinCount), new KeyValuePair<int, int>((int)CollectItemId.Ground, coinCount));
            }

            // Callers get null rather than an empty map when the level has no goals.
            return tasks.Count > 0 ? tasks : null;
        }

        public void FixLevelTasks(Match3Level.FieldData fieldData)
        {
            if (fieldData != null && !fieldData.fixedTasks)
            {
                fieldData.fixedTasks = true;

            }
        }

        /// <summary>
        /// Parses the balance table once, then the requested level's XML. The AB-test asset is
        /// preferred over the bundled one, and the balance entry is resolved by the AB asset name
        /// first, then by the level id.
        /// </summary>
        public Match3Level.FieldData GetFieldData(int levelNum)
        {
            // Init levelsBalance
            if (_levelsBalance == null)
            {
                // If the asset is missing, _levelsBalance stays null and the load is retried on
                // the next call.
                var levelBalanceText = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset("match3_levels", null, "Levels/Match3Levels");
                if (levelBalanceText)
                {
                    var balanceLoader = new LevelLoaderXML(new MemoryStream(levelBalanceText.bytes));
                    _levelsBalance = balanceLoader.Load<Match3Level.LevelsBalance>();
                }
            }

            // For example, level 7 becomes "st007", while level 1234 stays "st1234" because D3
            // sets only a minimum width.
            var level = "st" + levelNum.ToString("D3"); // Pad left with '0' chars to 3 characters in width

            // A cache hit returns the same object and skips the AB lookup, so ABLevelData and
            // currLevelBalance keep their earlier values.
            if (currFieldData != null && currFieldData.LevelId == level)
            {
                return currFieldData;
            }

            var name = "Levels/" + level;

            // Important for AB Testing for Smart Level 1!!!
            ABLevelData = MonoSingleton<GameController>.Instance.AB.GetABLevelData(levelNum);

            TextAsset textAsset;

            if (ABLevelData != null)
            {
                textAsset = ABLevelData.asset.asset;
            }
            else
            {
                textAsset = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset("match3_levels", null, name);
            }

            // On a missing asset this logs and returns null, leaving currFieldData,
            // ABLevelData-based balance and the cache as they were.
            if (!textAsset)
            {
                Debug.Log("No such resource: " + name);
                return null;
            }

            var loader = new LevelLoaderXML(new MemoryStream(textAsset.bytes));
            var levelData = loader.Load<Match3Level.LevelData>();

            // Tagging the parsed data with its id makes it the cache entry checked at the top of
            // the next call.
            currFieldData = levelData.levelData;
            currFieldData.LevelId = level;

            currLevelBalance = null;

            // If AB Tests - Get LevelBalance by Test Level Id
            currLevelBalance = this.ABLevelData == null ? null : _levelsBalance.GetLevelBalanceByLevelId(this.ABLevelData.asset.asset.name);

            // The fallback covers non-AB levels and AB assets whose name has no balance entry.
            if (currLevelBalance == null)
            {
                currLevelBalance = _levelsBalance.GetLevelBalanceByLevelId(level);
            }

            return currFieldData;
        }

        #endregion
    }
}
