namespace Assets.Scripts.Cutscene
{
    /// <summary>The garden's scripted actions and cutscenes; paused while the match-3 mode plays.</summary>
    public class ActionManager : MonoSingleton<ActionManager>
    {
        public bool Paused { get; private set; }
        public bool IsCutSceneOpen { get; set; }

        public void Pause(bool pause)
        {
            Paused = pause;
        }

        /// <summary>The garden's actions played, by name.</summary>
        public readonly System.Collections.Generic.List<string> Played = new System.Collections.Generic.List<string>();

        public void PlayAction(string action)
        {
            Played.Add(action);
        }
    }
}
