using System;

namespace Assets.Scripts.Models
{
    /// <summary>The player's photo journal: fragments are unlocked by winning photo levels.</summary>
    [Serializable]
    public class Journal
    {
        public PhotoFragment GetRandomPhotoFragment() { throw new NotImplementedException("Winning, losing and leaving a level"); }
        public void UnlockPhotoFragment(PhotoFragment fragment) { throw new NotImplementedException("Winning, losing and leaving a level"); }
    }

    public class PhotoFragment
    {
        public string id;
        public bool unlocked;
    }
}
