namespace Match3Engine
{
    /// <summary>Plays the game's sounds and music. Nothing is heard here; what plays is kept.</summary>
    public class AudioAssistant : MonoSingleton<AudioAssistant>
    {
        public string Music { get; private set; }
        public string LastShot { get; private set; }

        public void Shot(string clip, float delay = 0f)
        {
            LastShot = clip;
        }

        public void PlayMusic(string clip)
        {
            Music = clip;
        }

        public void StopMusic()
        {
            Music = null;
        }
    }
}
