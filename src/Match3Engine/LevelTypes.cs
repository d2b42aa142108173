using UnityEngine;

namespace Match3Engine
{
    public enum LevelSequenceMod
    {
        None,
        FUEMode,
        DailyChallangeMode,
        InfinityMode
    }

    /// <summary>The kind of match-3 play the tutorials are keyed by.</summary>
    public enum Match3Type
    {
        Default
    }

    /// <summary>An A/B test's replacement of a level's file.</summary>
    public class ABLevelData
    {
        public ABAsset asset;

        public class ABAsset
        {
            public TextAsset asset;
        }
    }
}
