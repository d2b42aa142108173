/*
 * Checks three rule sets against the shared LevelLoadController and SessionAssistant singletons.
 * The first is how SetLevelSequence fills the current sequence for each mode. The second is how
 * the Animate, Matching and processing counters gate waiting and finishing. The third is how
 * BoostManager maps bomb pairs and scores explosions. The GameTest-based classes read singleton
 * state right after setting it, while ExplosionPointsTests does not derive from GameTest and calls
 * only static BoostManager methods.
 */
using Match3Engine;
using Xunit;

namespace Game.Tests
{
    public class SequenceRulesTests : GameTest
    {
        [Fact]
        public void ChallengeSequenceStartsAtItsFirstStoredLevelAndEndsAtItsLength()
        {
            var llc = LevelLoadController.Instance;
            // The fourth argument becomes match3BG. The sequence counter starts at the first
            // stored level, 7, not at 1, and completion is judged against the length 10 rather
            // than the array size of 4.
            llc.SetLevelSequence(LevelSequenceMod.DailyChallangeMode, new[] { 7, 8, 9, 10 }, 10, "bg");
            Assert.Equal(7, llc.GetSeqFirstLevelNum());
            Assert.Equal(7, llc.CurrSequenceNum);
            Assert.Equal("bg", llc.match3BG);
            Assert.True(llc.IsSequenceModeSequence());
            Assert.False(llc.IsSequenceComplete());

            // Setting the counter equal to the length 10 marks the sequence complete.
            llc.CurrSequenceNum = 10;
            Assert.True(llc.IsSequenceComplete());
        }

        [Fact]
        public void EndlessPlayHasNoStoredSequenceAndEveryLevelEndsIt()
        {
            var llc = LevelLoadController.Instance;
            // In infinity mode neither the stored level nor the length 5 is kept: the length reads
            // 0 and the sequence already counts as complete.
            llc.SetLevelSequence(LevelSequenceMod.InfinityMode, new[] { 3 }, 5);
            Assert.Equal(0, llc.CurrSequenceLength);
            Assert.True(llc.IsSequenceComplete());
        }

        [Fact]
        public void NormalPlayIsNoSequence()
        {
            var llc = LevelLoadController.Instance;
            // With mode None there is no sequence, it is never complete, and loading sequence step
            // 1 is refused with false.
            llc.SetLevelSequence(LevelSequenceMod.None, new[] { 3 }, 1);
            Assert.False(llc.IsSequenceModeSequence());
            Assert.False(llc.IsSequenceComplete());
            Assert.False(llc.LoadLevelFromSequence(1));
        }
    }

    public class SessionGatesTests : GameTest
    {
        [Fact]
        public void LocksHoldTheBoardUntilReleased()
        {
            var session = SessionAssistant.Instance;
            Assert.True(session.CanIWait());

            // Animate and Matching are separate counters, and waiting is allowed only once both
            // are back to zero, so releasing one of them still leaves the board held.
            session.Animate(1);
            session.Matching(2);
            Assert.False(session.CanIWait());
            session.Animate(-1);
            Assert.False(session.CanIWait());
            session.Matching(-2);
            Assert.True(session.CanIWait());

            // A nonzero processing counter does not block CanIWait but does block CanIFinish.
            session.processing = 1;
            Assert.True(session.CanIWait());
            Assert.False(session.CanIFinish());
        }
    }

    public class BombPairMapTests : GameTest
    {
        [Fact]
        public void TheRadius3And4PairHitsTheWholeBoardAndThe2And3PairHasNoMap()
        {
            Load(901);
            var bombs = System.Array.ConvertAll(new[] { 23, 24, 25 }, id => FieldAssistant.Instance.GetNewBombByRadius(0, 0, UnityEngine.Vector3.zero, id).GetComponent<Bomb>());
            // The bombs made from ids 24 and 25 yield the one-entry map {-1,-1}, the form this
            // test's name reads as a whole-board hit; the pair from ids 23 and 24 has no map at
            // all.
            Assert.Equal(new int[1, 2] { { -1, -1 } }, BoostManager.GetExplosionMapForBomb(bombs[1], bombs[2]));
            Assert.Null(BoostManager.GetExplosionMapForBomb(bombs[0], bombs[1]));
        }
    }

    public class ExplosionPointsTests
    {
        [Fact]
        public void MixScoresAreScaledAndTruncated()
        {
            // R2x1_cross at radius 0 with a factor of 1.5 must give exactly 90.
            Assert.Equal(90, BoostManager.GetExplosionPoints(BoostManager.ExplosionMixType.R2x1_cross, 0, 1.5f));
        }

        /// <summary>
        /// Plain bombs score by radius: 0 gives 10, 2 gives 40 and 4 gives 60, while radius 5 gives
        /// 0.
        /// </summary>
        [Theory]
        [InlineData(0, 10)]
        [InlineData(2, 40)]
        [InlineData(4, 60)]
        [InlineData(5, 0)]
        public void PlainBombScoresByRadius(int radius, int points)
        {
            Assert.Equal(points, BoostManager.GetExplosionPoints(BoostManager.ExplosionMixType.None, radius));
        }
    }
}
