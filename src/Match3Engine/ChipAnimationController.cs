/*
 * Builds a chip's Animation component at wake-up from its ChipAnimations asset. Each assigned
 * standard clip is registered under a fixed state name such as "Appear" or "Idle", and then each
 * custom entry is registered under its own hash, so other code can play clips by those names.
 * Nothing here plays a clip; it only fills the component.
 */
using UnityEngine;

namespace Match3Engine
{
    [RequireComponent(typeof(Animation))]
    public class ChipAnimationController : MonoBehaviour
    {
        public ChipAnimations animations;

        private new Animation animation;

        /// <summary>
        /// A clip that is not assigned fails Unity's object truth test and is skipped, so a chip
        /// with no fall clip, for example, has no "Fall" state at all.
        /// </summary>
        protected void Awake()
        {
            animation = GetComponent<Animation>();

            if (animations.AppearAnimation)
            {
                animation.AddClip(animations.AppearAnimation, "Appear");
            }
            
            if (animations.DestroyAnimation)
            {
                animation.AddClip(animations.DestroyAnimation, "Destroy");
            }
            
            if (animations.IdleAnimation)
            {
                animation.AddClip(animations.IdleAnimation, "Idle");
            }
            
            if (animations.FallAnimation)
            {
                animation.AddClip(animations.FallAnimation, "Fall");
            }

            if (animations.FadeInAnimation)
            {
                animation.AddClip(animations.FadeInAnimation, "FadeIn");
            }
            
            if (animations.FadeOutAnimation)
            {
                animation.AddClip(animations.FadeOutAnimation, "FadeOut");
            }

            if (animations.BumpDownAnimation)
            {
                animation.AddClip(animations.BumpDownAnimation, "BumpDown");
            }

            if (animations.HintAnimation)
            {
                animation.AddClip(animations.HintAnimation, "Hint");
            }
            
            if (animations.LockedAnimation)
            {
                animation.AddClip(animations.LockedAnimation, "Locked");
            }
            
            if (animations.DefeatAnimation)
            {
                animation.AddClip(animations.DefeatAnimation, "Defeat");
            }

            // Custom entries are registered after the standard ones, and an entry that lacks
            // either a name or a clip is ignored.
            foreach (var ai in animations.Animations)
            {
                if (!string.IsNullOrEmpty(ai.hash) && ai.clip != null)
                {
                    animation.AddClip(ai.clip, ai.hash);
                }
            }
        }
    }
}
