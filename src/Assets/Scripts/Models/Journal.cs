using System;

namespace Assets.Scripts.Models
{
    /// <summary>The player's photo journal: fragments are unlocked by winning photo levels.</summary>
    [Serializable]
    public class Journal
    {
        private static System.Collections.Generic.List<string> Unlocked
        {
            get { return MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.Progress.unlockedPhotos; }
        }

        /// <summary>A fragment of the journal's photos the player has not unlocked yet, or null when all are.</summary>
        public PhotoFragment GetRandomPhotoFragment()
        {
            var locked = ResourceManager.GetGameSettings().journalPhotos.FindAll(id => !Unlocked.Contains(id));
            return locked.Count == 0 ? null : new PhotoFragment { id = locked[UnityEngine.Random.Range(0, locked.Count)] };
        }

        public void UnlockPhotoFragment(PhotoFragment fragment)
        {
            fragment.unlocked = true;
            Unlocked.Add(fragment.id);
        }
    }

    public class PhotoFragment
    {
        public string id;
        public bool unlocked;
    }
}
