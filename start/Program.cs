// The start: plays Unity's part for the match-3 scene. It sets the engine stand-in up, makes the scene's root
// objects, then reads one command a line from standard input, runs frames after each until the board is idle
// and prints what the player sees: the board, the HUD and the open windows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Match3Engine;
using UnityEngine;

public static class Program
{
    private const float Cap = 30f;

    /// <summary>
    /// Frames the board must stay idle before a command's printout: one second, longer than the game's wait at rest
    /// before a level's result (LevelLogic.MainRoutine, 0.5 s) and the frames its window then takes to open.
    /// </summary>
    private const int IdleFrames = 60;

    /// <summary>The objects the match-3 scene holds; the game's singletons find them there.</summary>
    public static readonly Type[] SceneRoots = { typeof(LevelLoadController), typeof(UIMainController), typeof(GameController),
        typeof(SessionAssistant), typeof(FieldAssistant), typeof(FieldCamera), typeof(ControlAssistant), typeof(HUDController) };

    public static int Main(string[] args)
    {
        int seed = 1;
        int i = Array.IndexOf(args, "--seed");
        if (i >= 0 && i + 1 < args.Length) seed = int.Parse(args[i + 1]);
        Host.Reset(seed);
        Debug.Silent = Array.IndexOf(args, "--quiet") >= 0;

        // The match-3 scene's root objects, as the editor left them.
        foreach (var root in SceneRoots)
            Host.CreateSceneObject(root);
        Host.RunFrames(1);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (words[0] == "quit") break;
            try
            {
                if (!Run(words))
                {
                    Console.WriteLine("? " + line);
                    continue;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + line);
                continue;
            }
            catch (Exception e)
            {
                // As Unity does with an exception thrown by a script: it goes to the log and play goes on.
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
            Settle();
            Print();
        }
        return 0;
    }

    private static bool Run(string[] w)
    {
        switch (w[0])
        {
            case "play":
                LevelLoadController.Instance.StartMatch3Game();
                return true;
            case "level":
                LevelLoadController.Instance.LoadLevel(int.Parse(w[1]));
                return true;
            case "swap":
                Touch(int.Parse(w[1]), int.Parse(w[2]), Direction(w[3]));
                return true;
            case "tap":
                Touch(int.Parse(w[1]), int.Parse(w[2]), Vector3.zero);
                return true;
            case "bot":
                RunBot(w.Length > 1 && w[1] != "all" ? int.Parse(w[1]) : 0, w.Contains("all"));
                return true;
            case "booster":
                var type = (BoosterType)Enum.Parse(typeof(BoosterType), w[1], true);
                if (type == BoosterType.Hammer || type == BoosterType.Swap)
                    HUDController.Instance.OnBoosterButtonClick(type);
                else
                    GameController.Instance.SelectBooster(type);
                return true;
            case "mail":
                OpenMail("MailPopup", null, w.Skip(1).ToArray());
                return true;
            case "boostermail":
                OpenMail("BoosterRewardPopup", null, w.Skip(1).ToArray());
                return true;
            case "chapter":
                OpenMail("ChapterRewardPopup", w[1], w.Skip(2).ToArray());
                return true;
            case "offer":
                var offer = new SpecialOffer { productId = "coins_pack" };
                offer.RewardsList.rewards.Add(BaseReward.CreateRewardByType(RewardType.Coins, int.Parse(w[1])));
                var texts = ScriptableObject.CreateInstance<SpecialOfferSO>();
                texts.titleKey = "coins_pack_title";
                texts.descriptionKey = "coins_pack_description";
                UIMainController.Instance.GetWindow<UICoinsPackSpecialOffer>("CoinsPackSpecialOffer").OpenWindow(offer, texts);
                return true;
            case "challenges":
                var map = UIMainController.Instance.GetWindow<UIChallengesProgressPopup>("ChallengeProgressPopup");
                map.SetData(GameController.Instance.DailyChallenges.GetCurrentPlayingChallenge());
                map.OpenWindow();
                return true;
            case "endless":
                LevelLoadController.Instance.SetLevelSequence(LevelSequenceMod.InfinityMode, new int[0], 0);
                LevelLoadController.Instance.StartMatch3Game();
                return true;
            case "fue":
                int fue = int.Parse(w[1]);
                LevelLoadController.Instance.LoadFUELevel(fue, won => Console.WriteLine("fue " + fue + ": " + (won ? "won" : "lost")));
                LevelLoadController.Instance.StartMatch3Game();
                return true;
            case "click":
                Click(w);
                return true;
            case "wait":
                Host.RunUntil(() => false, float.Parse(w[1], CultureInfo.InvariantCulture));
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Puts the bot in the scene as the editor would, with its loops and whether it goes on through all the
    /// levels, starts it the Unity way (Invoke "Work") and runs frames until it stops: nothing of it is
    /// waiting and its routine has ended, for whatever reason, or play is paused on a window the player
    /// must answer.
    /// </summary>
    public static Bot RunBot(int loops, bool allLevels, float cap = 7200f)
    {
        if (!SessionAssistant.logic)
            LevelLoadController.Instance.LoadLevel(GameController.Instance.GetMatch3Level());
        LevelStat.Instance.LoadCurrent();
        var bot = Host.CreateSceneObject<Bot>();
        bot.Loops = loops;
        bot.AllLevels = allLevels;
        bot.Invoke("Work", 0);
        Host.RunUntil(() => !bot.IsInvoking() && (!Host.IsRunningCoroutines(bot) || SessionAssistant.logic && !SessionAssistant.logic.IsFinished
            && !SessionAssistant.Instance.IsPlaying && ControlAssistant.Instance.InputLocked), cap);
        UnityEngine.Object.Destroy(bot.gameObject);
        return bot;
    }

    /// <summary>
    /// Opens a mail popup as the garden does, with the rewards given as "coins N" or a booster and its count;
    /// the player is given them once the mail is accepted.
    /// </summary>
    private static void OpenMail(string window, string chapter, string[] rewards)
    {
        var mail = new Mail { UISpriteName = "welcome", TitleTextKey = "welcome_title", MailTextKey = "welcome", ButtonTextKey = "welcome_button" };
        for (int k = 0; k + 1 < rewards.Length; k += 2)
        {
            int n = int.Parse(rewards[k + 1]);
            if (rewards[k] == "coins")
                mail.Rewards.Add(new CoinsMailReward { Coins = n });
            else
                mail.Rewards.Add(new BoosterMailReward { Type = (BoosterType)Enum.Parse(typeof(BoosterType), rewards[k], true), amount = n });
        }
        var popup = UIMainController.Instance.GetWindow<UIBaseMailPopup>(window);
        if (chapter != null)
            ((UIChapterRewardPopup)popup).SetData(chapter);
        popup.OpenMailPopup(mail, answer =>
        {
            if (answer.CallbackType == PopupCallbackType.Accepted)
                mail.Rewards.ForEach(r => r.DoPostAction());
        });
    }

    /// <summary>Presses a window's button: calls the method the button is bound to, with its arguments.</summary>
    private static void Click(string[] w)
    {
        var window = UIMainController.Instance.GetWindow(w[1]);
        if (!window || window.CurrentState != WindowState.Opened) throw new FormatException("no open window");
        var method = window.GetType().GetMethods().FirstOrDefault(m => m.Name == w[2] && m.GetParameters().Length == w.Length - 3);
        if (method == null) throw new FormatException("no button");
        var args = method.GetParameters().Select((p, k) => Convert.ChangeType(w[3 + k], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        method.Invoke(window, args);
    }

    private static Vector3 Direction(string dir)
    {
        switch (dir.ToLowerInvariant())
        {
            case "up": return Vector3.up;
            case "down": return Vector3.down;
            case "left": return Vector3.left;
            case "right": return Vector3.right;
            default: throw new FormatException(dir);
        }
    }

    /// <summary>A finger on the slot at x, y, dragged one slot along dir (or not at all), then lifted.</summary>
    private static void Touch(int x, int y, Vector3 dir)
    {
        var slot = FieldAssistant.Instance.GetSlot(x, y);
        if (!slot) throw new FormatException("no slot");
        var from = slot.transform.position;
        Input.Press(FieldCamera.WorldToScreenPoint(from));
        Host.RunFrames(1);
        Input.Move(FieldCamera.WorldToScreenPoint(from + dir * FieldAssistant.Instance.slotOffset));
        Host.RunFrames(1);
        Input.Release();
        Host.RunFrames(1);
    }

    /// <summary>Runs frames until the board is idle, or the cap of game time passes.</summary>
    public static void Settle()
    {
        int idle = 0;
        Host.RunFrames(30);
        Host.RunUntil(() => (idle = !SessionAssistant.Instance.isPlaying || SessionAssistant.Instance.CanIWait() ? idle + 1 : 0) > IdleFrames, Cap);
    }

    private static void Print()
    {
        var field = FieldAssistant.Instance;
        var sb = new StringBuilder();
        for (int y = field.FieldHeight - 1; y >= 0; y--)
        {
            for (int x = 0; x < field.FieldWidth; x++)
                sb.Append(Cell(field.GetSlot(x, y))).Append(' ');
            sb.AppendLine();
        }
        var hud = HUDController.Instance;
        sb.Append(hud.LevelLabel).Append(" | ");
        sb.Append(hud.TimeLimitMode ? "time " + hud.TimeLeft.ToString("F1", CultureInfo.InvariantCulture) : "moves " + hud.MovesCount);
        if (hud.Goals.Count > 0)
            sb.Append(" | goals ").Append(string.Join(", ", hud.Goals.Select(g => g.Key + ":" + g.Value.Key + "/" + g.Value.Value)));
        if (hud.BoosterButtons.Count > 0)
            sb.Append(" | boosters ").Append(string.Join(", ", hud.BoosterButtons.Select(b => b.Key + ":" + (b.Value < 0 ? "locked" : b.Value.ToString()))));
        sb.Append(" | energy ").Append(hud.Energy).Append(" | coins ").Append(GameController.Instance.GetCoins());
        sb.AppendLine();
        var open = UnityEngine.Object.FindObjectsOfType<UIBaseWindow>().Where(wnd => wnd.CurrentState == WindowState.Opened).Select(wnd => wnd.name);
        sb.Append("windows: ").AppendLine(string.Join(", ", open));
        Console.Write(sb.ToString());
    }

    /// <summary>The chips whose first letter is another's: a bubble and a starred berry.</summary>
    private static readonly Dictionary<string, string> Letters = new Dictionary<string, string> { { "Bubble", "O" }, { "BerryWithStar", "T" } };

    /// <summary>A slot as two characters: the chip (its id, or a letter for a special) and a mark for what lies on it.</summary>
    private static string Cell(Slot slot)
    {
        if (!slot) return "  ";
        var chip = slot.GetChip();
        string kind = chip ? chip.GetComponent<ChipBehaviour>().GetType().Name : null;
        string c = !chip ? "." : chip.powerup == Chip.PowerupType.Rainbow ? "R" : chip.powerup == Chip.PowerupType.Bomb ? "B"
            : chip.chipType == "Berry" ? chip.id.ToString() : Letters.ContainsKey(kind) ? Letters[kind] : kind.Substring(0, 1);
        string layer = slot.GetSnail() ? "@" : slot.GetLock() ? "L" : slot.GetHoney() ? "h" : slot.GetBlock() ? "#" : chip && chip.shell ? "s"
            : slot.GetJelly() ? "j" : slot.GetPortal() ? "o" : " ";
        return c + layer;
    }
}
