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
    }
}
