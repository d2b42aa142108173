/// <summary>
/// Provides the fixed event names, parameter keys, reported values, numeric codes and weight
/// coefficients that analytics calls pass as text or numbers, so that every report uses one
/// spelling. Most members are compile-time constants, so their values are copied into each calling
/// assembly at build time, and changing one means rebuilding its callers. Strings that contain {0}
/// or {1} are templates for string.Format; the rest are sent as they stand. The only static state
/// is two public arrays and a private weight table, all set by field initializers when the class is
/// first touched. GetStatsMissingColorBlock reads that table by a one-based level, and
/// GetPlatformType returns a fixed name; neither needs any other call to come first.
/// </summary>
public static class AnalyticsConstants
{
    /// <summary>
    /// Seven booster types in a fixed order. The field is a public static array that is not
    /// readonly, so any code can replace it or overwrite an element, and every later reader sees
    /// that change.
    /// </summary>
    public static BoosterType[] boosterAnalyticsIds = new BoosterType[] { BoosterType.Lightning, BoosterType.Hammer, BoosterType.TwoBombs, BoosterType.DynamiteAndLightning, BoosterType.Swap, BoosterType.MegaBomb, BoosterType.DepthBomb };
    /// <summary>
    /// Six fruit ids, 0 through 5, where each entry equals its own index, so fruitsAnalyticsIds[i]
    /// == i for every i from 0 to 5.
    /// </summary>
    public static int[] fruitsAnalyticsIds = new int[] { 0, 1, 2, 3, 4, 5 };
    /// <summary>
    /// Each AF_ value is the lowercase, underscore-joined form of its constant name, e.g.
    /// AF_CONTENT_ID holds "af_content_id".
    /// </summary>
    public const string AF_LEVEL_ACHIEVED = "af_level_achieved";
    public const string AF_LEVEL = "af_level";
    public const string AF_PURCHASE = "af_purchase";
    public const string AF_REVENUE = "af_revenue";
    public const string AF_CONTENT_ID = "af_content_id";
    public const string AF_CURRENCY = "af_currency";
    public const string AF_QUANTITY = "af_quantity";
    public const string AF_VALIDATED = "af_validated";
    public const string AF_RECEIPT_ID = "af_receipt_id";
    public const string AF_ORDER_ID = "af_order_id";

    /// <summary>
    /// Its 3.0 equals the largest single weight below, both the jam coefficient and the top
    /// colour-block weights, so no one coefficient in this class goes above it.
    /// </summary>
    public const float STATS_NEAR_WIN_MAX_COEF = 3.0f;

	/// <summary>
	/// Weights per kind of missing item: fruit 0.3, photo 0.5, jam 3.0 and the rest 1.0. Under
	/// plain multiplication, ten missing fruits (10 × 0.3 = 3.0) weigh as much as one missing jam.
	/// </summary>
	public const float STATS_MISSING_FRUIT_COEF = 0.3f;
	public const float STATS_MISSING_NUT_COEF = 1.0f;
	public const float STATS_MISSING_PHOTO_COEF = 0.5f;
	public const float STATS_MISSING_GROUND_COINS_COEF = 1.0f;
	public const float STATS_MISSING_HONEY_COEF = 1.0f;
	public const float STATS_MISSING_LIZARD_COEF = 1.0f;
    public const float STATS_MISSING_JAM_COEF = 3.0f;
    public const float STATS_MISSING_LADYBUG_COEF = 1.0f;
	/// <summary>
	/// Colour-block weights indexed by level minus one: level 1 gives 1.0, level 2 gives 2.0, and
	/// levels 3 and 4 both give 3.0. The table is private, so callers reach it only through the
	/// range-checked getter.
	/// </summary>
	private static float[]  _statsMissingColorBlock = {1.0f, 2.0f, 3.0f, 3.0f};
	/// <summary>
	/// Maps a one-based colour-block level to its weight, e.g. level 2 reads index 1 and returns
	/// 2.0. Levels 0, negatives, and 5 or higher return 0 instead of throwing
	/// IndexOutOfRangeException.
	/// </summary>
	public static float GetStatsMissingColorBlock(int colorBlockLevel)
	{
		// Both bounds matter. Without the lower one, level 0 would read index -1 and throw.
		// Without the upper one, level 5 would read index 4, past the end of the four-entry table.
		if(colorBlockLevel > 0  &&  colorBlockLevel <= _statsMissingColorBlock.Length)
			return _statsMissingColorBlock[colorBlockLevel-1];
		// No table entry is zero, so a result of 0 reliably means the level was out of range.
		return 0;
	}
	
    #region MECHANIC_ID
    /// <summary>
    /// Constants with {0} are templates: string.Format(MECHANIC_ID_GOAL, 2) yields "goal_2".
    /// MECHANIC_ID_GOAL has the same text as DTD_PARAM_GOAL_FORMAT further down, but they are
    /// separate constants, so editing one leaves the other unchanged.
    /// </summary>
    public const string MECHANIC_ID_GOAL = "goal_{0}";
    public const string MECHANIC_ID_PHOTOS = "photos";
    public const string MECHANIC_ID_BLOCKS = "blocks";
    public const string MECHANIC_ID_JAM = "jam";
    public const string MECHANIC_ID_VIAL = "vail";
    public const string MECHANIC_ID_ICE = "ice";
    public const string MECHANIC_ID_NUTS = "nuts";
    public const string MECHANIC_ID_ROPE = "rope";
    /// <summary>
    /// Also a template: string.Format(MECHANIC_ID_STAR_GOAL, 3) gives "star_3".
    /// </summary>
    public const string MECHANIC_ID_STAR_GOAL = "star_{0}";
    public const string MECHANIC_ID_TRANSPORTER = "transporter";
    public const string MECHANIC_ID_FOUNTAIN = "fountain";
    public const string MECHANIC_ID_WALL = "wall";
    public const string MECHANIC_ID_ADD_MOVE = "addMove";
    public const string MECHANIC_ID_PORTALS = "portals";
    public const string MECHANIC_ID_EARTH = "earth";
    public const string MECHANIC_ID_STONE = "stone";
    public const string MECHANIC_ID_YOGURT = "yogurt";
    public const string MECHANIC_ID_LADY_BUG = "ladyBud";
    public const string MECHANIC_ID_LIZARD = "lizard";
    public const string MECHANIC_ID_TURTLE = "turtle";
    public const string MECHANIC_ID_TOOLBOX = "toolbox";
    public const string MECHANIC_ID_SNAIL = "snail";
    /// <summary>
    /// The turtle and snail goal strings differ from MECHANIC_ID_TURTLE and MECHANIC_ID_SNAIL, so
    /// the mechanic keys and goal keys stay distinct where both appear.
    /// </summary>
    public const string MECHANIC_ID_TURTLE_GOAL = "turtleGoal";
    public const string MECHANIC_ID_SNAIL_GOAL = "snailGoal";
    #endregion

    //GS tracking
    public const int GS_TRACKING_TARGET_SECONDS_1 = 300; // 5 minutes
    /// <summary>
    /// This is exactly double the first threshold (600 = 2 × 300). Both are in seconds, so any
    /// elapsed time compared against them must also be in seconds.
    /// </summary>
    public const int GS_TRACKING_TARGET_SECONDS_2 = 600; // 10 minutes

	/// <summary>
	/// The compiler folds 15 * 60 to 900 at build time, so the product costs nothing at run time.
	/// </summary>
	public const int SESSION_BREAK_TIME = 15 * 60; // 15 minutes


    //Devtodev constants
    #region Constants
    public const int DTD_GOALS_MAX_COUNT = 3;
    /// <summary>
    /// This number is separate from the yogurt strings MECHANIC_ID_YOGURT and
    /// DTD_VALUE_DYNAMIC_MECHANICS_YOGURT, so changing one does not update the others.
    /// </summary>
    public const int DTD_GOAL_YOGURT_ID = 16;
    public const int DTD_CHEST_MAX_REWARDS = 3;

    #region DTD_EVENT
    /// <summary>
    /// Event names here mix spaced words, PascalCase and lower snake_case. The exact text, spaces
    /// and case included, is the name, so two spellings that differ only in case are different
    /// names.
    /// </summary>
    public const string DTD_EVENT_SYNC_LOWER_LVL_SELECTED = "Sync lower level selected";
    public const string DTD_EVENT_SYNC_HIGHER_LVL_SELECTED = "Sync higher level selected";
    public const string DTD_EVENT_SYNC_LOWER_COINS_SELECTED = "Sync lower coins selected";
    public const string DTD_EVENT_SYNC_HIGHER_COINS_SELECTED = "Sync higher coins selected";
    public const string DTD_EVENT_MISMATCH_LOWER_LVL_SELECTED = "Mismatch lower level selected";
    public const string DTD_EVENT_MISMATCH_HIGHER_LVL_SELECTED = "Mismatch higher level selected";
    public const string DTD_EVENT_MISMATCH_LOWER_COINS_SELECTED = "Mismatch lower coins selected";
    public const string DTD_EVENT_MISMATCH_HIGHER_COINS_SELECTED = "Mismatch higher coins selected";
    public const string DTD_EVENT_GOLD_BALANCE = "Gold Balance";
    public const string DTD_EVENT_GOLD_SPENT = "Gold Spent";
    public const string DTD_EVENT_VIDEO_ENGAGED_USERS = "Video Engaged Users";
    public const string DTD_EVENT_INVITE_FRIENDS_SENT = "InviteFriendsSent";
    public const string DTD_EVENT_ACCOUNT_ENTERED = "AccountEntered";
    public const string DTD_EVENT_QUEST_STARTED = "Play Quest";
    public const string DTD_EVENT_QUEST_STARTEDFORCOINS = "Play Quest For Coins";
    public const string DTD_EVENT_QUEST_STARTED_FOR_FRENDIES = "PlayQuestForFrendies";
    public const string DTD_EVENT_QUEST_COMPLETED = "Complete Quest";
    public const string DTD_EVENT_BUILDING_CUSTOMIZED = "BuildingCustomized";
    public const string DTD_EVENT_START_CHALLENGE_CONTINUES = "StartChallengeCont";
    public const string DTD_EVENT_COMPLETE_CHALLENGE_CONTINUES = "CompleteChallengeCont";
    public const string DTD_EVENT_START_CHALLENGE_IN_A_ROW = "StartChallengeRow";
    public const string DTD_EVENT_COMPLETE_CHALLENGE_IN_A_ROW = "CompleteChallengeRow";
    public const string DTD_EVENT_PLAY_LEVEL = "Play Level";
    public const string DTD_EVENT_COMPLETE_NORMAL_LEVEL = "CompleteNormalLevel";
    public const string DTD_EVENT_COMPLETE_CHALLENGE_LEVEL = "CompleteChallengeLevel";
    public const string DTD_EVENT_COMPLETE_NORMAL_LEVEL_ENGAGEMENT = "CompleteNormalLevelEngagement";
    public const string DTD_EVENT_COMPLETE_CHALLENGE_LEVEL_ENGAGEMENT = "CompleteChallengeLevelEngagement";
    public const string DTD_EVENT_COMPLETE_LEVEL_STEPS = "CompleteLevelSteps";
    public const string DTD_EVENT_COMPLETE_CHALLENGE_LEVEL_STEPS = "CompleteChallengeLevelSteps";
    /// <summary>
    /// The trailing 2 is part of the name, not a format slot; the string has no {0}, so it is used
    /// as is.
    /// </summary>
    public const string DTD_EVENT_LEVEL_ATTEMPTS = "level_attempts2";
    public const string DTD_EVENT_LEVEL_SETUP = "level_setup";
    public const string DTD_EVENT_BUY_BOOSTER_BEFORE_LEVEL = "BuyBoostBeforeLevel";
    public const string DTD_EVENT_BUY_BOOSTER_ON_LEVEL = "BuyBoostOnLevel";
    public const string DTD_EVENT_LOCATION_UNLOCKED = "LocationUnlocked";
    public const string DTD_EVENT_DAY_FINISHED = "DayFinished";
    public const string DTD_EVENT_LOCATION_RESTORED = "LocationRestored";
    public const string DTD_EVENT_MY_SHOP_OPENED = "MyShopOpened";
    public const string DTD_EVENT_MY_SHOP_PURCHASED = "MyShopPurchased";
    public const string DTD_EVENT_PLANT_UNLOCKED = "PlantUnlocked";
    public const string DTD_EVENT_PLANT_WATERED = "PlantWatered";
    public const string DTD_EVENT_PLANT_GAVE_REWARD = "PlantGaveReward";
    public const string DTD_EVENT_SHARE_MADE = "ShareMade";
    public const string DTD_EVENT_OPEN_ROULETTE_WINDOW = "OpenChestsPopup";
    public const string DTD_EVENT_PLAY_ROULETTE = "PlayChests";
    public const string DTD_EVENT_AD_FOR_COINS_OPENED = "AdForCoinsOpened";
    public const string DTD_EVENT_AD_FOR_LIVES_OPENED = "AdForLivesOpened";
    public const string DTD_EVENT_AD_FOR_LOST_LIVE_OPENED = "AdForLostLiveOpened";
    public const string DTD_EVENT_AD_FROM_JOURNAL_OPENED = "AdFromJournalOpened";
    public const string DTD_EVENT_AD_FOR_COINS_CLOSED = "AdForCoinsClosed";
    public const string DTD_EVENT_AD_FOR_LIVES_CLOSED = "AdForLivesClosed";
    public const string DTD_EVENT_AD_FOR_LOST_LIVE_CLOSED = "AdForLostLiveClosed";
    public const string DTD_EVENT_AD_FROM_JOURNAL_CLOSED = "AdFromJournalClosed";
    public const string DTD_EVENT_FRENDIES_FOR_FRIENDS_RECEIVED = "FrendiesForFriendsReceived";
    public const string DTD_EVENT_COINS_SPENT = "coins_spent";
    /// <summary>
    /// Same text as DTD_PARAM_COINS_RECEIVED. One is an event name and the other a parameter key,
    /// and the shared text does not tie the two constants together.
    /// </summary>
    public const string DTD_EVENT_COINS_RECEIVED = "coins_received";
    public const string DTD_EVENT_TUTORIAL_SEQUENCE = "tutor_seq";
    public const string DTD_EVENT_MATCH3_FUE = "Match3FUE";
    public const string DTD_EVENT_DAILY_BONUS_RECEIVED = "DailyBonusReceived";
    public const string DTD_EVENT_PUSH_RECEIVED = "PushReceived";
    public const string DTD_EVENT_PUSHES_ENABLED = "PushesEnabled";
    public const string DTD_EVENT_RATE_US = "rate_app";
    public const string DTD_EVENT_MEMORY_WARNING_RECEIVED = "MemoryWarningReceived";
    public const string DTD_EVENT_LEVEL_FEEDBACK = "LevelFeedback";
    public const string DTD_EVENT_BUY_IAP = "BuyIAP";
    public const string DTD_EVENT_TOURNAMENT_RESULTS = "TournamentResults";
    public const string DTD_EVENT_TOURNAMENT_SCORE = "TournamentScore";
    public const string DTD_EVENT_TOURNAMENT_SCREEN = "TournamentScreen";
    public const string DTD_EVENT_TOURNAMENT_CLICK_ON = "TournamentClickOn";
    public const string DTD_EVENT_TOURNAMENT_TUTOR_SEQUENCE = "TournamentTutorSequence";
    /// <summary>
    /// From here on, names are short lowercase words. Several share text with keys or values below,
    /// e.g. "reward", "friendies", "location" and "shop".
    /// </summary>
    public const string DTD_EVENT_LOCATION = "location";
    public const string DTD_EVENT_CONNECT_TO_FACEBOOK = "fb_connect";
    public const string DTD_EVENT_DISCONNECT_FROM_FACEBOOK = "fb_disconnect";
    public const string DTD_EVENT_AD = "ad";
    public const string DTD_EVENT_SHOP = "shop";
    public const string DTD_EVENT_FRIENDIES = "friendies";
    public const string DTD_EVENT_SHARE = "share";
    public const string DTD_EVENT_INVITE = "invite";
    public const string DTD_EVENT_UNSYNC = "unsync";
    public const string DTD_EVENT_ASK_LIVES = "ask_lives";
    public const string DTD_EVENT_SEND_LIVES = "send_lives";
    public const string DTD_EVENT_BALANCE = "balance";
    public const string DTD_EVENT_QUEST = "quest";
    public const string DTD_EVENT_PUSH_POPUP = "push_popup";
    public const string DTD_EVENT_CHEST = "chests";
    public const string DTD_EVENT_REWARD = "reward";
    public const string DTD_EVENT_PUSN_NOTIFICATION = "push_notification";
    public const string DTD_EVENT_TRY_AGAIN_BUNDLES_LOADING = "try_again_bundles_loading";
    public const string DTD_EVENT_START_BUNDLES_LOADING = "start_bundles_loading";
    public const string DTD_EVENT_AD_CLOSED = "ad_closed";

    #endregion

    #region DTD_PARAM
    /// <summary>
    /// Many keys come in pairs, such as DTD_PARAM_LEVEL_ID ("LevelId") and
    /// DTD_PARAM_LEVEL_ID_LOWERCASE ("level_id"). The two are different strings, so a consumer
    /// reading one spelling does not see values written under the other.
    /// </summary>
    public const string DTD_PARAM_COINS = "Coins";
    public const string DTD_PARAM_VIEWS = "Views";
    public const string DTD_PARAM_DATE = "Date";
    public const string DTD_PARAM_TYPE = " Type";
    public const string DTD_PARAM_AMOUNT = "Amount";
    public const string DTD_PARAM_ALL = "All";
    public const string DTD_PARAM_QUEST_ID = "QuestID";
    public const string DTD_PARAM_QUEST_COINS = "QuestCoins";
    public const string DTD_PARAM_BUILDING_ID = "BuildingID";
    public const string DTD_PARAM_SKIN_ID = "SkinID";
    public const string DTD_PARAM_LEVEL = "Level";
    public const string DTD_PARAM_LEVEL_ID = "LevelId";
    public const string DTD_PARAM_CHALLENGE_ID = "ChallengeId";
    public const string DTD_PARAM_CHALLENGE_RESETS = "ChallengeResets";
    public const string DTD_PARAM_CHALLENGE_COMPLETED = "ChallengeCompleted";
    public const string DTD_PARAM_REWARD_ID = "RewardId";
    public const string DTD_PARAM_ATTEMPTS = "Attempts";
    public const string DTD_PARAM_FAILED_LEVEL_ID = "FailedId";
    public const string DTD_PARAM_COMPLETED = "Completed";
    public const string DTD_PARAM_COINS_SPENT = "CoinsSpent";
    public const string DTD_PARAM_ADDITIONAL_STEPS = "AdditionalSteps";
    public const string DTD_PARAM_COINS_EARNED = "CoinsEarned";
    public const string DTD_PARAM_REWARDED_VIDEO = "RewardedVideo";
    public const string DTD_PARAM_DEPOSITS = "Deposits";
    public const string DTD_PARAM_LEVEL_DEPOSITS = "level_deposits";
    public const string DTD_PARAM_NEW_DEPOSITOR = "NewDepositor";
    public const string DTD_PARAM_GROSS = "Gross";
    public const string DTD_PARAM_BOOSTER_ID = "Booster";
    public const string DTD_PARAM_LOCATION_ID = "Location";
    public const string DTD_PARAM_DAY = "Day";
    public const string DTD_PARAM_DURATION = "Duration";
    public const string DTD_PARAM_MOVES_LEFT = "MovesLeft";
    public const string DTD_PARAM_MOVES_LIMIT = "MovesLimit";
    /// <summary>
    /// DTD_PARAM_ITEM_ID and DTD_PARAM_ITEM_ID_LOWERCASE both hold "item_id", as DTD_PARAM_KEYS and
    /// DTD_PARAM_KEYS_LOWERCASE both hold "keys". If both of a pair go into one Dictionary, Add
    /// throws ArgumentException and indexer assignment keeps only the last value.
    /// </summary>
    public const string DTD_PARAM_ITEM_ID = "item_id";
    public const string DTD_PARAM_KEYS = "keys";
    public const string DTD_PARAM_PLANT_ID = "PlantId";
    public const string DTD_PARAM_UNUSED_STEPS_TOTAL = "UnusedSteps";
    /// <summary>
    /// This names the same concept as DTD_PARAM_UNUSED_STEPS_TOTAL but uses a different key:
    /// "unused_steps" against "UnusedSteps".
    /// </summary>
    public const string DTD_PARAM_UNUSED_STEPS_TOTAL_LOWERCASE = "unused_steps";
    public const string DTD_PARAM_FRIENDS_AMOUNT = "Friends";
    public const string DTD_PARAM_ROULETTE_ID = "ChestId";
    public const string DTD_PARAM_SECTOR_INDEX = "Sector";
    public const string DTD_PARAM_SPINS_USED = "Spins";
    public const string DTD_PARAM_CATEGORY = "Category";
    /// <summary>
    /// Identical to DTD_PARAM_COINS_BALANCE_LOWERCASE; either constant yields the key
    /// "coins_balance".
    /// </summary>
    public const string DTD_PARAM_COINS_BALANCE = "coins_balance";
    public const string DTD_PARAM_SOURCE_ID = "source_id";
    public const string DTD_PARAM_COINS_RECEIVED = "coins_received";
    public const string DTD_PARAM_ADDITIONAL_STEPS_USED = "AdditionalStepsUsed";
    public const string DTD_PARAM_LOSING_STREAK = "LosingStreak";
    public const string DTD_PARAM_MECHANIC_ID = "MechanicId";
    public const string DTD_PARAM_STEP_ID = "StepId";
    /// <summary>
    /// DTD_PARAM_SHARE_RESULT below holds the same "Success" text.
    /// </summary>
    public const string DTD_PARAM_SUCCESS = "Success";
    public const string DTD_PARAM_ERROR = "Error";
    public const string DTD_PARAM_STARS = "Stars";
    public const string DTD_PARAM_SESSION_TIME = "SessionTime";
    public const string DTD_PARAM_SCENE_NAME = "SceneName";
    public const string DTD_PARAM_ENABLED = "Enabled";
    public const string DTD_PARAM_DEVICE_ID = " DeviceId";
    public const string DTD_PARAM_PURCHASE_NAME = "purchase_name";
    public const string DTD_PARAM_PRICE = "price";
    public const string DTD_PARAM_ISO_CODE = "ISOCode";
    public const string DTD_PARAM_BUNDLE_VERSION = "BundleVersion";
    public const string DTD_PARAM_BUNDLE_VERSION_MINOR = "BundleVersionMinor";
    public const string DTD_PARAM_LEVEL_VERSION = "level_ver";
    public const string DTD_PARAM_BOOSTS_USED_BEFORE_LEVEL = "BoostsBeforeLevel";
    public const string DTD_PARAM_BOOSTS_USED_ON_LEVEL = "BoostsOnLevel";
    public const string DTD_PARAM_BOOSTS_USED_BEFORE_LEVEL_LOWERCASE = "boosts_beforelvl";
    public const string DTD_PARAM_BOOSTS_USED_ON_LEVEL_LOWERCASE = "boosts_onlvl";
    public const string DTD_PARAM_AB_GROUP = "ABGroup";
    public const string DTD_PARAM_AB_VERSION = "ABVersion";
    public const string DTD_PARAM_AB_TESTING_ID = "ABTestingId";
    public const string DTD_PARAM_IS_TUTORIAL = "is_tutorial";
    public const string DTD_PARAM_TYPE_ID = "TypeId";
    /// <summary>
    /// string.Format(DTD_PARAM_GOAL_FORMAT, 1) gives "goal_1", and the dynamic template gives
    /// "goal_1_dynamic", so the plain and dynamic keys for one goal index never collide.
    /// </summary>
    public const string DTD_PARAM_GOAL_FORMAT = "goal_{0}";
    public const string DTD_PARAM_GOAL_DYNAMIC_FORMAT = "goal_{0}_dynamic";
    /// <summary>
    /// string.Format(DTD_PARAM_TILE_REC_FORMAT, 4) yields "tiles_rec_4"; the slot takes the
    /// argument's ToString() text.
    /// </summary>
    public const string DTD_PARAM_TILE_REC_FORMAT = "tiles_rec_{0}";
    public const string DTD_PARAM_X_BOOSTER = "x_booster";
    public const string DTD_PARAM_X_BOOSTER_SPEED = "x_booster_speed";
    public const string DTD_PARAM_STEPS_LIMIT = "steps_lim";
    public const string DTD_PARAM_ADDITIONAL_MOVES_PURCHASED = "adsteps";
    public const string DTD_PARAM_BOOST_USED_IN_LEVEL = "BoostsUsedInLevel";
    public const string DTD_PARAM_BOOST_USED_BEFORE_LEVEL = "BoostsUsedBeforeLevel";
    /// <summary>
    /// This has the same "booster_{0}" text as DTD_VALUE_REWARD_ID_BOOSTER, which builds a value
    /// rather than a key. The bought variant has no separator, so an argument of 2 gives
    /// "booster_add2".
    /// </summary>
    public const string DTD_PARAM_BOOSTER_FORMAT = "booster_{0}";
    public const string DTD_PARAM_BOOSTER_BOUGHT_FORMAT = "booster_add{0}";

    /// <summary>
    /// There is no separator before the slot, so string.Format(DTD_PARAM_FRUIT_RATIO, 3) gives
    /// "ratio3". Filled from fruitsAnalyticsIds, it would range from "ratio0" to "ratio5".
    /// </summary>
    public const string DTD_PARAM_FRUIT_RATIO = "ratio{0}";
    public const string DTD_PARAM_DYNAMIC_MECHANICS = "dynamic_mechanics";


    /// <summary>
    /// Same text as DTD_PARAM_TUTORIAL_STEP_ID further down.
    /// </summary>
    public const string DTD_PARAM_STEP_ID_LOWERCASE = "tutorial_step_id";
    public const string DTD_PARAM_TASK_ID = "task_id";
    public const string DTD_PARAM_TASK_TYPE = "task_type";    
    public const string DTD_PARAM_TASK_ACTION_ID = "task_action_id";
    public const string DTD_PARAM_CURRENCY_PASSED = "cur_pass";
    /// <summary>
    /// The argument goes straight after the prefix: an argument of 1 gives "cur_spent1".
    /// </summary>
    public const string DTD_PARAM_CURRENCY_SPENT_FORMAT = "cur_spent{0}";
    public const string DTD_PARAM_LOCATION_UNLOCKED = "location_unlocked";
    public const string DTD_PARAM_CHEST_ID = "chest_id";
    public const string DTD_PARAM_SECTOR = "sector";
    /// <summary>
    /// The id and amount templates take the same slot value so they pair up: an index of 2 gives
    /// "reward_id2" and "reward_id2_amount".
    /// </summary>
    public const string DTD_PARAM_REWARD_ID_FORMAT = "reward_id{0}";
    public const string DTD_PARAM_REWARD_ID_AMOUNT_FORMAT = "reward_id{0}_amount";
    public const string DTD_PARAM_REWARD_ID_LOWERCASE = "reward_id";
    public const string DTD_PARAM_LEVEL_SOURCE_TYPE_ID = "level_source_type_id";
    public const string DTD_PARAM_CLICK = "click";
    public const string DTD_PARAM_LOGIN = "login";
    public const string DTD_PARAM_PUSH_TYPE = "push_type";
    public const string DTD_PARAM_TOKEN = "token";
    /// <summary>
    /// Booster names reported as values. Nothing in this class links them to the BoosterType
    /// members in boosterAnalyticsIds, so keeping the two in step is up to callers.
    /// </summary>
    public const string DTD_PARAM_BOOSTER_FRUITMIX_AND_WATERMELON = "FruitmixWatermelon";
    public const string DTD_PARAM_BOOSTER_WATERMELON = "Watermelon";
    public const string DTD_PARAM_BOOSTER_PUMPKIN_AND_WATERMELON = "PumpkinWatermelon";
    public const string DTD_PARAM_BOOSTER_MEGAGRAPEFRUIT = "Megagrapefruit";
    public const string DTD_PARAM_BOOSTER_VITAMIN_BOMB = "VitaminBomb";
    public const string DTD_PARAM_BOOSTER_RAKES = "Rakes";
    public const string DTD_PARAM_BOOSTER_SWAP = "Swap";
    /// <summary>
    /// DTD_PARAM_SHARE_TYPE, DTD_PARAM_TYPE and DTD_PARAM_TYPE_LOWERCASE are spelled differently,
    /// so they are three distinct keys.
    /// </summary>
    public const string DTD_PARAM_SHARE_TYPE = "Type";
    public const string DTD_PARAM_SHARE_ITEM = "Item";
    public const string DTD_PARAM_SHARE_RESULT = "Success";
    public const string DTD_PARAM_MAJOR_BUNDLE_VERSION = "bundle_ver";
    public const string DTD_PARAM_AB_GROUP_ID = "abgroup";
    public const string DTD_PARAM_TYPE_LOWERCASE = "type";
    public const string DTD_PARAM_TYPE_ID_LOWERCASE = "type_id";
    public const string DTD_PARAM_LEVEL_ID_LOWERCASE = "level_id";
    public const string DTD_PARAM_COMPLETED_LOWERCASE = "completed";
    public const string DTD_PARAM_FRIENDS_AMOUNT_LOWERCASE = "friends";
    public const string DTD_PARAM_NEW_DEPOSITOR_LOWERCASE = "new_depositor";
    public const string DTD_PARAM_ITEM_ID_LOWERCASE = "item_id";
    public const string DTD_PARAM_SPENT = "spent";
    public const string DTD_PARAM_CURRENCY_TYPE = "curr_type";
    public const string DTD_PARAM_CATEGORY_LOWERCASE = "category";
    public const string DTD_PARAM_ACTION_ID = "action_id";
    public const string DTD_PARAM_AMOUNT_LOWERCASE = "amount";
    public const string DTD_PARAM_STARS_LOWERCASE = "stars";
    public const string DTD_PARAM_SELECTED = "selected";
    public const string DTD_PARAM_LIVES = "lives";
    public const string DTD_PARAM_COINS_SPENT_LOWERCASE = "coins_spent";
    public const string DTD_PARAM_COINS_SPENT_CONVERTED = "gold_value";

    public const string DTD_PARAM_CURR1_RECEIVED = "curr1_received";
    public const string DTD_PARAM_CURR2_RECEIVED = "curr2_received";
    public const string DTD_PARAM_GROSS_LOWERCASE = "gross";
    /// <summary>
    /// curr1 and curr2 above are fixed keys, while this one is a template:
    /// string.Format(DTD_PARAM_CURRENCY, 1) gives "cur_bal1".
    /// </summary>
    public const string DTD_PARAM_CURRENCY = "cur_bal{0}";
    public const string DTD_PARAM_FRIENDIES = "friendies";
    public const string DTD_PARAM_KEYS_LOWERCASE = "keys";
    public const string DTD_PARAM_SUB_CATEGORY = "sub_category";
    public const string DTD_PARAM_ACCEPT = "accept";
    public const string DTD_PARAM_IS_DEPOSITOR = "is_depositor";
    public const string DTD_PARAM_STORE_PROCEED = "store_proceed";
    public const string DTD_PARAM_AUTO_SYNC = "auto_sync";
    public const string DTD_PARAM_LEVEL_NEW = "level_new";
    public const string DTD_PARAM_LEVEL_LAST = "level_last";
    /// <summary>
    /// string.Format(DTD_PARAM_CURRENCY_NEW, 1) gives "currency1_new". The matching last-value
    /// template below takes the same argument.
    /// </summary>
    public const string DTD_PARAM_CURRENCY_NEW = "currency{0}_new";
    public const string DTD_PARAM_CURRENCY_LAST = "cyrrency{0}_last";
    public const string DTD_PARAM_UNSYNC_COINS = "unsync_coins";
    public const string DTD_PARAM_UNSYNC_LEVEL = "unsync_level_main";
    public const string DTD_PARAM_SOURCE_TYPE_ID_LOWERCASE = "source_type_id";
    public const string DTD_PARAM_SPENT_SOURCE = "spent_source";
    public const string DTD_PARAM_SPENT_SOURCE_ID = "spent_source_id";
    /// <summary>
    /// These are before/after pairs. With an argument of 1, the currency pair gives "pre_curr1" and
    /// "post_curr1", and the boost pair gives "pre_boost1" and "post_boost1".
    /// </summary>
    public const string DTD_PARAM_PRE_CURRENCY = "pre_curr{0}";
    public const string DTD_PARAM_PRE_BOOST = "pre_boost{0}";
    public const string DTD_PARAM_POST_CURRENCY = "post_curr{0}";
    public const string DTD_PARAM_POST_BOOST = "post_boost{0}";

    /// <summary>
    /// Filled with a period code from below, string.Format(DTD_PARAM_TOURNAMENT_FINISHED,
    /// DTD_TOURNAMENT_TYPE_WEEK) gives "tour_fin_w".
    /// </summary>
    public const string DTD_PARAM_TOURNAMENT_FINISHED = "tour_fin_{0}";
    public const string DTD_PARAM_TOURNAMENT_GROUP_ID = "group_id_{0}";
    public const string DTD_PARAM_TOURNAMENT_TOTAL_SCORE = "total_score";
    public const string DTD_PARAM_TOURNAMENT_RANKING = "ranking_{0}";
    public const string DTD_PARAM_TOURNAMENT_WINNER = "winner_{0}";
    /// <summary>
    /// This uses an underscore before the slot ("reward_id_1"), while DTD_PARAM_REWARD_ID_FORMAT
    /// does not ("reward_id1"), so the two never build the same key.
    /// </summary>
    public const string DTD_PARAM_TOURNAMENT_REWARD_ID = "reward_id_{0}";
    public const string DTD_PARAM_TOURNAMENT_SCORE_RECEIVED = "score_rec";
    public const string DTD_PARAM_TOURNAMENT_SCORE_BALANCE = "score_{0}";
    /// <summary>
    /// The slot sits in the middle: an argument of "d" gives "winner_d_rank", distinct from the
    /// "winner_d" built by DTD_PARAM_TOURNAMENT_WINNER.
    /// </summary>
    public const string DTD_PARAM_TOURNAMENT_WINNER_RANK = "winner_{0}_rank";
    public const string DTD_PARAM_TOURNAMENT_SCREEN_START_1 = "tour_start_1";
    public const string DTD_PARAM_TOURNAMENT_SCREEN_START_2 = "tour_start_2";
    public const string DTD_PARAM_TOURNAMENT_SCREEN_REWARD = "tour_reward";
    public const string DTD_PARAM_TOURNAMENT_SCREEN_FINISH = "tour_fin";
    public const string DTD_PARAM_TOURNAMENT_CLICK_ON_LEADERBOARD = "tour_leaderb";
    public const string DTD_PARAM_TOURNAMENT_CLICK_ON_HINT = "hint";
    public const string DTD_PARAM_TUTORIAL_STEP_ID = "tutorial_step_id";
    public const string DTD_PARAM_LOCATION_ID_LOWERCASE = "location_id";

    public const string DTD_PARAM_TRIGGERED_BY = "trig_by";

    public const string DTD_PARAM_TARGET = "target";
    public const string DTD_PARAM_END = "end";
    public const string DTD_PARAM_REWARD_TYPE = "reward_type";
    public const string DTD_PARAM_REWARD = "reward";
    public const string DTD_PARAM_LIVES_BALANCE = "lives_balance";
    public const string DTD_PARAM_COINS_BALANCE_LOWERCASE = "coins_balance";
    public const string DTD_PARAM_SCREEN_SOURCE = "screen_source";
    public const string DTD_PARAM_BUILD_VERSION = "build_version";
    public const string DTD_PARAM_ENVIRONMENT = "environment";
    public const string DTD_PARAM_DURATION_LOWERCASE = "duration";
    public const string DTD_PARAM_START_TIME = "start_time";
    public const string DTD_PARAM_END_TIME = "end_time";
    public const string DTD_PARAM_SYSTEM_LANGUAGE = "system_language";
    public const string DTD_PARAM_BUNDLE_NAME = "bundle_name";
    public const string DTD_PARAM_BUNDLE_LOAD_TYPE = "bundle_type";
    #endregion

    #region DTD_VALUE
    /// <summary>
    /// Single-letter period codes. As plain strings, they fit the {0} slot of the tournament
    /// templates above.
    /// </summary>
    public const string DTD_TOURNAMENT_TYPE_DAY = "d";
    public const string DTD_TOURNAMENT_TYPE_WEEK = "w";
    public const string DTD_TOURNAMENT_TYPE_MONTH = "m";

    /// <summary>
    /// "Coins" also equals DTD_PARAM_COINS, so the same text can serve as a key or as a value.
    /// </summary>
    public const string DTD_CURRENCY_NAME_COINS = "Coins";
    public const string DTD_CURRENCY_NAME_FRENDIES = "Frendies";
    public const string DTD_CURRENCY_NAME_COINS_LOWERCASE = "coins";
    public const string DTD_CURRENCY_NAME_KEYS_LOWERCASE = "keys";

    public const string DTD_PURCHASE_TYPE_REFILL_OF_LIVES = "RefillOfLives";
    public const string DTD_PURCHASE_TYPE_CONINUE_PLAYING = "ContinuePlaying";
    public const string DTD_PURCHASE_TYPE_BOOSTS = "Boosts";
    public const string DTD_PURCHASE_ITEM_REFILL_OF_LIVES = "refill_of_lives";
    /// <summary>
    /// string.Format(DTD_PURCHASE_ITEM_TURNS_REFILL, 5) gives "turns_refill_5".
    /// DTD_PURCHASE_ITEM_BOOSTERS needs two arguments; with only one, string.Format throws
    /// FormatException for the {1} slot.
    /// </summary>
    public const string DTD_PURCHASE_ITEM_TURNS_REFILL = "turns_refill_{0}";
    public const string DTD_PURCHASE_ITEM_RETURN_LIZARD = "return_lizard";
    public const string DTD_PURCHASE_ITEM_BOOSTERS = "booster_{0}_{1}";
    public const string DTD_PURCHASE_ITEM_SKIP_QUEST = "skip_quest_{0}";

    /// <summary>
    /// string.Format(DTD_REWARD_SOURCE_LEVEL, 12) gives "level_12". A fixed name such as
    /// DTD_REWARD_SOURCE_FB passed through string.Format with extra arguments comes back unchanged,
    /// since unused arguments are ignored.
    /// </summary>
    public const string DTD_REWARD_SOURCE_LEVEL = "level_{0}";
    public const string DTD_REWARD_SOURCE_FOLLOW_US = "follow_us";
    public const string DTD_REWARD_SOURCE_MAIL = "mail_reward_{0}";
    public const string DTD_REWARD_SOURCE_FOR_GAME_UPDATE = "reward_for_update";
    public const string DTD_REWARD_SOURCE_FB = "fb_reward";
    public const string DTD_REWARD_SORCE_DAILY_BONUS = "daily_bonus_{0}";
    public const string DTD_REWARD_SOURCE_INVITATION = "invitation";
    public const string DTD_REWARD_SOURCE_ROULETTE = "roulette_{0}";
    public const string DTD_REWARD_SOURCE_PLANTATION = "plant_{0}";
    public const string DTD_REWARD_SOURCE_PET = "pet_{0}";
    public const string DTD_REWARD_SOURCE_TOURNAMENT = "tournament_{0}";
    public const string DTD_REWARD_SOURCE_FRIENDIES = "friendies_{0}";

    /// <summary>
    /// DTD_INVITE_TYPE_REWARD shares the text "reward" with DTD_EVENT_REWARD and DTD_PARAM_REWARD.
    /// </summary>
    public const string DTD_INVITE_TYPE_MAIN_SCENE = "main_scene";
    public const string DTD_INVITE_TYPE_REMINDER_BETWEEN_LEVELS = "reminder_between_levels";
    public const string DTD_INVITE_TYPE_REWARD = "reward";
    public const string DTD_INVITE_TYPE_REMINDER_LIVES_POPUP = "reminder_lives_popup";

    /// <summary>
    /// Categories mix PascalCase and lowercase. DTD_CATEGORY_LOCATION and DTD_CATEGORY_SHOP equal
    /// the event names DTD_EVENT_LOCATION and DTD_EVENT_SHOP.
    /// </summary>
    public const string DTD_CATEGORY_LEVEL_COMPLETED = "LevelCompleted";
    public const string DTD_CATEGORY_DAILY_BONUS = "DailyBonus";
    public const string DTD_CATEGORY_PLANT = "Plant";
    public const string DTD_CATEGORY_BUILDING = "building";
    public const string DTD_CATEGORY_MATCH3 = "match3";
    public const string DTD_CATEGORY_BOOSTERS = "boosters";
    public const string DTD_CATEGORY_SHOP = "shop";
    public const string DTD_CATEGORY_LOCATION = "location";
    public const string DTD_CATEGORY_QUESTS = "quests";
    public const string DTD_CATEGORY_ADVERTISING = "ads";
    public const string DTD_CATEGORY_IAP = "iap";
    public const string DTD_CATEGORY_CHALLENGE = "challenge";
    public const string DTD_CATEGORY_PUSH = "push";

    /// <summary>
    /// Holds "animal", the same text as DTD_VALUE_CATEGORY_PETS below.
    /// </summary>
    public const string DTD_SUB_CATEGORY = "animal";

    public const string DTD_VALUE_NONE = "none";
    public const string DTD_VALUE_FUE_SEEN = "Seen";
    public const string DTD_VALUE_FUE_DONE = "Done";
    public const string DTD_VALUE_MOVE_AFTER_FUE = "MoveAfterFUE";
    public const string DTD_VALUE_LEVEL_TYPE_MAIN = "Main";
    public const string DTD_VALUE_LEVEL_TYPE_CHALLENGE = "Challenge";
    public const string DTD_VALUE_RATE_APP_FROM_POPUP = "level_finished";
    public const string DTD_VALUE_RATE_APP_FROM_SETTINGS = "settings";
    public const string DTD_VALUE_TRIGGERED_BY_USER = "user";
    public const string DTD_VALUE_TRIGGERED_BY_GAME = "game";
    public const string DTD_VALUE_SHARE_TYPE_FACEBOOK = "fb";
    public const string DTD_VALUE_LOCATION_ACTION_UNLOCKED = "unlocked";
    public const string DTD_VALUE_LOCATION_ACTION_RESTORED = "restored";
    public const string DTD_VALUE_AD_TARGET_COINS = "coins";
    public const string DTD_VALUE_AD_TARGET_LIVES = "lives";
    public const string DTD_VALUE_CATEGORY_PETS = "animal";
    public const string DTD_VALUE_CATEGORY_SKINS = "skin";
    public const string DTD_VALUE_CATEGORY_BUILDINGS = "decor";
    public const string DTD_VALUE_CATEGORY_PLANTS = "plant";
    public const string DTD_VALUE_CATEGORY_DEFAULT = "default";
    public const string DTD_VALUE_ACTION_RECEIVED = "received";
    public const string DTD_VALUE_ACTION_SPENT = "spent";
    /// <summary>
    /// string.Format(DTD_VALUE_SCREEN_SOURCE_LEVEL_COMPLETED, 7) gives "match3_pass_7". The plant
    /// template shares its "plant_{0}" text with DTD_REWARD_SOURCE_PLANTATION.
    /// </summary>
    public const string DTD_VALUE_SCREEN_SOURCE_LEVEL_COMPLETED = "match3_pass_{0}";
    public const string DTD_VALUE_SCREEN_SOURCE_LOCATION_COMPLETED = "location_{0}";
    public const string DTD_VALUE_SCREEN_SOURCE_PET_UNLOCKED = "animal_{0}";
    public const string DTD_VALUE_SCREEN_SOURCE_PLANT_UNLOCKED = "plant_{0}";
    public const string DTD_VALUE_UNSYNC_HIGHER = "higher";
    public const string DTD_VALUE_UNSYNC_LOWER = "lower";
    public const string DTD_VALUE_UNSYNC_EQUAL = "equal";

    public const string DTD_VALUE_DYNAMIC_MECHANICS_YOGURT = "yogurt";

    public const string DTD_VALUE_QUEST_TYPE_MAINSTORY = "main_quest";
    public const string DTD_VALUE_QUEST_TYPE_SIDE = "side_quest";
    public const string DTD_VALUE_QUEST_TYPE_FRIENDIES = "friendies";
    public const string DTD_VALUE_QUEST_ACTION_COMPLETED = "passed";
    public const string DTD_VALUE_SOURCE_ID_BANK = "bank";
    public const string DTD_VALUE_SOURCE_ID_TOURNAMENT = "tournament";
    public const string DTD_VALUE_ROULETTE_ID_FORMAT = "roueltte_{0}";
    /// <summary>
    /// The push and sync "local" values have the same text, so the reported value alone does not
    /// show which one was meant; only the key it sits under does.
    /// </summary>
    public const string DTD_VALUE_PUSH_TYPE_LOCAL = "local";
    public const string DTD_VALUE_PUSH_TYPE_REMOTE = "remote";
    public const string DTD_VALUE_SYNC_TYPE_LOCAL = "local";
    public const string DTD_VALUE_SYNC_TYPE_SERVER = "server";
    public const string DTD_VALUE_AUTO_SYNC_TYPE_AUTO = "auto";
    public const string DTD_VALUE_AUTO_SYNC_TYPE_POPUP = "popup";

    /// <summary>
    /// These step numbers are ints, unlike most values here, so they go into parameters as numbers
    /// rather than text.
    /// </summary>
    public const int DTD_VALUE_TOURNAMENT_TUTORIAL_SEQUENCE__STEP_2 = 2;
    public const int DTD_VALUE_TOURNAMENT_TUTORIAL_SEQUENCE__STEP_7 = 7;
    public const int DTD_VALUE_TOURNAMENT_TUTORIAL_SEQUENCE__STEP_8 = 8;
    public const int DTD_VALUE_TUTORIAL_SEQUENCE_STEP_NEW_USER = 1;
    public const string DTD_VALUE_REWARD_ID_COINS = "coins";
    public const string DTD_VALUE_REWARD_ID_KEYS = "keys";
    /// <summary>
    /// string.Format(DTD_VALUE_REWARD_ID_ANIMAL, 3) gives "animal_3". The customization, pet skin
    /// and building progress templates take two arguments, e.g. 4 and 2 give "customization_4_2";
    /// leaving out the second throws FormatException.
    /// </summary>
    public const string DTD_VALUE_REWARD_ID_ANIMAL = "animal_{0}";
    public const string DTD_VALUE_REWARD_ID_BOOSTER = "booster_{0}";
    public const string DTD_VALUE_REWARD_ID_BUILDING = "building_{0}";
    public const string DTD_VALUE_REWARD_ID_CUSTOMIZATION = "customization_{0}_{1}";
    public const string DTD_VALUE_REWARD_ID_DRESS = "skin_{0}";
    public const string DTD_VALUE_REWARD_ID_FRIENDIES = "friendies";
    public const string DTD_VALUE_REWARD_ID_GAME_RESOURCE = "game_resource_{0}";
    public const string DTD_VALUE_REWARD_ID_INFINITE_LIVES = "infinite_lives";
    public const string DTD_VALUE_REWARD_ID_LIVES_REFILL = "lives_refill";
    public const string DTD_VALUE_REWARD_ID_LIFE = "life";
    public const string DTD_VALUE_REWARD_ID_PET_SKIN = "pet_skin_{0}_{1}";
    public const string DTD_VALUE_REWARD_ID_QUEST = "quest_{0}";
    /// <summary>
    /// Same "roulette_{0}" text as DTD_REWARD_SOURCE_ROULETTE.
    /// </summary>
    public const string DTD_VALUE_REWARD_ID_ROULETTE = "roulette_{0}";
    public const string DTD_VALUE_REWARD_ID_BUILDING_PROGRESS = "building_progress_{0}_{1}";
    public const string DTD_VALUE_ENVIRONMENT_DEVELOPMENT = "dev";
    public const string DTD_VALUE_ENVIRONMENT_PRODUCTION = "production";
    #endregion

    public const string AB_TESTING_METHOD_INIT = "Init";
    public const string AB_TESTING_METHOD_ON_LEVEL_END = "OnLevelEnd";
    public const string AB_TESTING_METHOD_ON_PAYMENT = "OnPayment ";

    /// <summary>
    /// These tags are upper case, unlike the lowercase strings elsewhere, so an ordinal comparison
    /// against "connect" does not match.
    /// </summary>
    public const string GS_OFFLINE_EVENT_CONNECT = "CONNECT";
    public const string GS_OFFLINE_EVENT_SET_LEVEL = "SET_LEVEL";
    public const string GS_OFFLINE_EVENT_DISCONNECT = "DISCONNECT";
    public const string GS_OFFLINE_EVENT_SEND_TRANSACTION = "SEND_TRANSACTION";
    public const string GS_OFFLINE_EVENT_TRANSACTION_RESULT = "TRANSACTION_RESULT";

    /// <summary>
    /// SOURCE_TYPE_ID_QUESTS ("quests") and SOURCE_TYPE_ID_QUEST ("quest") differ only by the final
    /// s, and SOURCE_TYPE_ID_QUEST equals SOURCE_ID_QUEST. Picking the wrong one still compiles but
    /// reports a different string.
    /// </summary>
    public const string SOURCE_TYPE_ID_MATCH3 = "match3";
    public const string SOURCE_TYPE_ID_DEFAULT = "default";
    public const string SOURCE_TYPE_ID_JOURNAL = "journal";
    /// <summary>
    /// Same "main_scene" text as DTD_INVITE_TYPE_MAIN_SCENE.
    /// </summary>
    public const string SOURCE_TYPE_ID_MAIN_SCENE = "main_scene";
    public const string SOURCE_TYPE_ID_QUESTS = "quests";
    public const string SOURCE_TYPE_ID_QUEST = "quest";
    public const string SOURCE_TYPE_ID_FRIENDS = "friends";
    public const string SOURCE_TYPE_ID_MAIN_LEVEL = "main_level";
    public const string SOURCE_TYPE_ID_CHALLENGE = "challenge";
    public const string SOURCE_TYPE_ID_FUE_LEVEL = "fue";
    public const string SOURCE_TYPE_ID_ENDLESS_LEVEL = "infinite";
    public const string SOURCE_ID_BOOSTER_HAMMER = "booster_hammer";
    public const string SOURCE_ID_BOOSTER_SWAP = "booster_swap";
    public const string SOURCE_ID_BOOSTER_PRE_LEVEL = "booster_pre_level";
    public const string SOURCE_ID_CUSTOMIZATION = "customization";
    public const string SOURCE_ID_COINS_BUTTON = "coins_button";
    public const string SOURCE_ID_SECRET_CHEST = "secret_chest";
    public const string SOURCE_ID_MORE_LIVES = "more_lives";
    public const string SOURCE_ID_OUT_OF_MOVES = "out_of_moves";
    public const string SOURCE_ID_BALOONS_FLY_AWAY = "ballons_fly_away";
    public const string SOURCE_ID_QUEST = "quest";
    public const string SOURCE_ID_SEQUENCE_OUT_OF_MOVES = "seq_out_of_moves";
    public const string SOURCE_ID_SHOP = "shop";
    public const string SOURCE_ID_SPECIAL_OFFER_AUTO = "special_offer_auto";
    public const string SOURCE_ID_SPECIAL_OFFER = "special_offer";

    //----GS analytics-------------------------------------
    public const string GS_PARAM_DEPOSIT_AMOUNT = "deposit_amount";
    /// <summary>
    /// The receive and bonus keys end in a fixed _1 written into the text, not filled by a format
    /// slot.
    /// </summary>
    public const string GS_PARAM_DEPOSIT_CURRENCY = "deposit_currency";
    public const string GS_PARAM_INTERNAL_TXN_ID = "internal_transaction_id";
    public const string GS_PARAM_OFFER_ID = "offer_id";
    public const string GS_PARAM_OFFER_POSITION = "offer_position";
    public const string GS_PARAM_OFFER_SEGMENT_ID = "offer_segment_id";
    public const string GS_PARAM_RECEIVE_COINS_AMOUNT = "receive_amount_1";
    public const string GS_PARAM_BONUS_COINS_AMOUNT = "bonus_amount_1";
    public const string GS_PARAM_TXN_SOURCE_ID = "transaction_source_id";
    public const string GS_PARAM_ORIGINAL_OFFER_AMOUNT = "original_offer_amount";
    public const string GS_PARAM_EXTERNAL_TXN_ID = "external_transaction_id";
    public const string GS_PARAM_TXN_STATUS_ID = "transaction_status_id";
    public const string GS_PARAM_PAID_TAX_AMOUNT = "paid_tax_amount";
    public const string GS_PARAM_PAYMENT_METHO_ID = "payment_method_id";

    /// <summary>
    /// The five status codes run 1 through 5 with no gaps. None of them is 0, the value the source
    /// constant uses for a different field.
    /// </summary>
    public const int GS_REGULAR_TXN_SOURCE = 0;
    public const int GS_TXN_STATUS_AUTHORIZED = 1;
    public const int GS_TXN_STATUS_REFUSED = 2;
    public const int GS_TXN_STATUS_CANCELED = 3;
    public const int GS_TXN_STATUS_PENDING = 4;
    public const int GS_TXN_STATUS_ERROR = 5;
    /// <summary>
    /// Payment method codes are not consecutive (1, 9, 10), so they cannot be computed from a list
    /// index and must be referenced by name.
    /// </summary>
    public const int GS_PAYMENT_METHOD_FACEBOOK = 1;
    public const int GS_PAYMENT_METHOD_GOOGLE_PLAY = 9;
    public const int GS_PAYMENT_METHOD_APP_STORE = 10;
    #endregion

    /// <summary>
    /// Returns the literal "android" with no condition. Nothing in the method reads the running
    /// platform, so every caller gets the same value.
    /// </summary>
    public static string GetPlatformType()
    {
        return "android";
    }
}
