namespace Assets.Scripts.Cutscene
{
    /// <summary>The garden's scripted actions and cutscenes: the garden is not here, so there is nothing to play or pause.</summary>
    public class ActionManager : MonoSingleton<ActionManager>
    {
        public bool IsCutSceneOpen { get; set; }

        public void Pause(bool pause)
        {
        }

        /// <summary>Plays a garden's action by name: the garden is not here.</summary>
        public void PlayAction(string action)
        {
        }
    }
}
