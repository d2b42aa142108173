namespace Match3Engine
{
    /// <summary>Plays the game's sounds and music. Nothing is heard here.</summary>
    public class AudioAssistant : MonoSingleton<AudioAssistant>
    {
        public void Shot(string clip, float delay = 0f)
        {
        }

        public void PlayMusic(string clip)
        {
        }

        public void StopMusic()
        {
        }
    }
}
