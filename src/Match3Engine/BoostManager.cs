/*
 * Decides whether two chips with the same powerup can be combined and carries out the combination.
 * It also works out which board slots an explosion reaches and how far each is from the centre,
 * scores explosions and runs the hammer booster. For a bomb pair, MixPowerups writes an
 * ExplosionMixType and extra Energy onto the first bomb; GetExplosionMapForMix later turns that
 * type into slot entries by stacking the radial, line and diagonal helpers into a list the caller
 * owns. The rainbow mix and the hammer run as coroutines on the singleton instance, and each
 * raises SessionAssistant.EventCount. The _hammerBoosterInProgress flag is the only instance
 * state, and it stops two hammer runs from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Match3Engine
{
    /// <summary>
    /// Scene singleton reached through BoostManager.Instance. The explosion-map and scoring helpers
    /// are static and read the field through FieldAssistant; the coroutines need a live instance to
    /// run on.
    /// </summary>
    public class BoostManager : MonoSingleton<BoostManager>
    {
        /// <summary>
        /// Base values for GetExplosionPoints. With no mix, radius 0 scores (0+1)*10 = 10 and
        /// radius 1 scores (1+1)*10 = 20. Radius 2 takes the 40 constant and radii 3 and 4 take 60.
        /// </summary>
        private const int R0_TPOINT_SCORE = 10;
        private const int R1_TPOINT_SCORE = 20;
        private const int R2_TPOINT_SCORE = 40;
        private const int R3_TPOINT_SCORE = 60;

        /// <summary>
        /// In MixPowerups, each bomb mix is named R{larger radius}x{smaller radius} plus a shape.
        /// Two radius-1 bombs give R1x1_rad, and radii 3 and 1 give R3x1_cross. None falls through
        /// to the default, radius-based branch of GetExplosionPoints.
        /// </summary>
        public enum ExplosionMixType
        {
            None = -1,
            R0x0_hor = 0, R0x0_vert,
            R1x0_hor, R1x0_vert, R1x1_rad,
            R2x0_hor, R2x0_vert, R2x1_cross, R2x2_rad,
            R3x0_hor, R3x0_vert, R3x1_cross, R3x2_diag, R3x3_rad,
            R4x0_hor, R4x0_vert, R4x1_cross, R4x2_diag, R4x3_rad, R4x4_rad
        }

        /// <summary>
        /// Set only after every hammer precondition has passed, and cleared at the end of the
        /// routine. While it is true, new hammer requests end at once without doing anything.
        /// </summary>
        private bool _hammerBoosterInProgress;

        /// <summary>
        /// Runs the same acceptance checks as MixPowerups but changes no state. Two rainbows always
        /// pass. For bombs, once both radii are 4 or less and both chips sit in slots, equal radii
        /// pass, and so does every unequal pair inside 0..4, because the chain below lists all ten
        /// of them. Only a pair containing a negative radius reaches the final false.
        /// </summary>
        public bool CanMixPowerups(Chip a, Chip b)
        {
            if (MonoSingleton<BoostManager>.Instance == null)
                return false;

            // Chips with different powerups never mix, and a shared powerup other than Rainbow or
            // Bomb also ends at the final return false.
            if (a.powerup == b.powerup)
            {
                if (a.powerup == Chip.PowerupType.Rainbow)
                {
                    return true;
                }
                else if (a.powerup == Chip.PowerupType.Bomb)
                {
                    Bomb bombA = a.GetComponent<Bomb>();
                    Bomb bombB = b.GetComponent<Bomb>();

                    // Radii above 4 have no ExplosionMixType, so such a pair is refused before any
                    // branch is chosen.
                    if (bombA.Radius > 4 || bombB.Radius > 4)
                        return false;

                    // MixPowerups reads the slot's y coordinate, so a chip with no parentSlot is
                    // refused here as well.
                    if (bombA.GetChip().parentSlot == null || bombB.GetChip().parentSlot == null)
                        return false;

                    if (bombA.Radius == bombB.Radius)
                    {
                        return true;
                    }
                    else
                    {
                        int minR = Mathf.Min(bombA.Radius, bombB.Radius);
                        int maxR = Mathf.Max(bombA.Radius, bombB.Radius);

                        if (maxR == 1 && minR == 0)
                        {
                            return true;
                        }
                        else if (maxR == 2 && minR == 0)
                        {
                            return true;
                        }
                        else if (maxR == 2 && minR == 1)
                        {
                            return true;
                        }
                        else if (maxR == 3 && minR == 0)
                        {
                            return true;
                        }
                        else if (maxR == 3 && minR == 1)
                        {
                            return true;
                        }
                        else if (maxR == 3 && minR == 2)
                        {
                            return true;
                        }
                        else if (maxR == 4 && minR == 0)
                        {
                            return true;
                        }
                        else if (maxR == 4 && minR == 1)
                        {
                            return true;
                        }
                        else if (maxR == 4 && minR == 2)
                        {
                            return true;
                        }
                        else if (maxR == 4 && minR == 3)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies a mix that CanMixPowerups would accept and returns the same answer. A rainbow
        /// pair only starts the coroutine and returns true at once; the explosion plays out over
        /// the following frames. A bomb pair puts the combined explosion on bombA, sends b to
        /// logic.Collect, may move a into b's slot, and then calls a.DestroyChip.
        /// </summary>
        public bool MixPowerups(Chip a, Chip b)
        {
            if (MonoSingleton<BoostManager>.Instance == null)
                return false;

            if (a.powerup == b.powerup)
            {
                if (a.powerup == Chip.PowerupType.Rainbow)
                {
                    BoostManager.Instance.StartCoroutine(BoostManager.Instance.RainbowMixExposionRoutine(a, b));
                    return true;
                }
                else if (a.powerup == Chip.PowerupType.Bomb)
                {
                    Bomb bombA = a.GetComponent<Bomb>();
                    Bomb bombB = b.GetComponent<Bomb>();

                    if (bombA.Radius > 4 || bombB.Radius > 4)
                        return false;

                    if (bombA.GetChip().parentSlot == null || bombB.GetChip().parentSlot == null)
                        return false;

                    // The row comparison picks the line direction for the radius-0 mixes. With a
                    // at (2,5) and b at (3,5) the y values match, so R0x0_hor is chosen; with a at
                    // (2,5) and b at (2,6) it is R0x0_vert.
                    int aSlotY = bombA.GetChip().parentSlot.slot.y;
                    int bSlotY = bombB.GetChip().parentSlot.slot.y;
                    if (bombA.Radius == bombB.Radius)
                    {
                        // For equal radii the added Energy grows with the radius: 0 adds 1, 1 adds
                        // 2, 2 adds 3, 3 adds 5 and 4 adds 6. Radii above 4 returned earlier, so
                        // the default case is reached only by a negative radius, and it logs and
                        // returns false before anything is collected or destroyed.
                        switch (bombA.Radius)
                        {
                            case 0:
                                {
                                    if (aSlotY != bSlotY)
                                        bombA.ExplosionMix = ExplosionMixType.R0x0_vert;
                                    else
                                        bombA.ExplosionMix = ExplosionMixType.R0x0_hor;
                                    bombA.Energy += 1;
                                }
                                break;
                            case 1:
                                {
                                    bombA.ExplosionMix = ExplosionMixType.R1x1_rad;
                                    bombA.Energy += 2;
                                }
                                break;
                            case 2:
                                {
                                    bombA.ExplosionMix = ExplosionMixType.R2x2_rad;
                                    bombA.Energy += 3;
                                }
                                break;
                            case 3:
                                {
                                    bombA.ExplosionMix = ExplosionMixType.R3x3_rad;
                                    bombA.Energy += 5;
                                }
                                break;
                            case 4:
                                {
                                    bombA.ExplosionMix = ExplosionMixType.R4x4_rad;
                                    bombA.Energy += 6;
                                }
                                break;
                            default:
                                {
                                    Debug.Log("No such bomb mix! " + bombA.Radius + "x" + bombB.Radius);
                                    return false;
                                }
                        }

                        var logic = SessionAssistant.logic;
                        // objGenerator is handed to Collect as a factory rather than spawned here.
                        // When it is called, it takes a FlyEnergy object from the pool and places
                        // it at (0, -100, 0).
                        var data = new CollectItemData { id = b.id, item = b.transform, bornPos = b.transform.position, objGenerator = () => PoolManager.Instance.FlyEnergy_Pool.GetObject().Spawn(null, Vector3.down * 100f).gameObject };
                        logic.Collect(data);

                        // When b's Charge is 2 or more, b stays in its slot. Otherwise a is placed
                        // into b's slot and b is hidden, before a.DestroyChip runs below.
                        if (bombB.Charge < 2)
                        {
                            b.parentSlot.SetChip(a);
                            b.HideChip();
                        }
                        // Every path that performs a mix or a hammer use raises EventCount by one,
                        // here and in both coroutines.
                        MonoSingleton<SessionAssistant>.Instance.EventCount += 1;
                        a.DestroyChip();
                        return true;
                    }
                    else
                    {
                        int minR = Mathf.Min(bombA.Radius, bombB.Radius); //0
                        int maxR = Mathf.Max(bombA.Radius, bombB.Radius); //1

                        // A line direction matters only when the smaller radius is 0. A radius-2
                        // bomb with a radius-0 bomb in the same row gives R2x0_hor. Mixes with a
                        // larger smaller radius get a cross, a diagonal or a radial shape that
                        // does not depend on direction.
                        if (maxR == 1 && minR == 0)
                        {
                            if (aSlotY != bSlotY)
                                bombA.ExplosionMix = ExplosionMixType.R1x0_vert;
                            else
                                bombA.ExplosionMix = ExplosionMixType.R1x0_hor;
                        }
                        else if (maxR == 2 && minR == 0)
                        {
                            if (aSlotY != bSlotY)
                                bombA.ExplosionMix = ExplosionMixType.R2x0_vert;
                            else
                                bombA.ExplosionMix = ExplosionMixType.R2x0_hor;
                        }
                        else if (maxR == 2 && minR == 1)
                        {
                            bombA.ExplosionMix = ExplosionMixType.R2x1_cross;
                        }
                        else if (maxR == 3 && minR == 0)
                        {
                            if (aSlotY != bSlotY)
                                bombA.ExplosionMix = ExplosionMixType.R3x0_vert;
                            else
                                bombA.ExplosionMix = ExplosionMixType.R3x0_hor;
                        }
                        else if (maxR == 3 && minR == 1)
                        {
                            bombA.ExplosionMix = ExplosionMixType.R3x1_cross;
                        }
                        else if (maxR == 3 && minR == 2)
                        {
                            bombA.ExplosionMix = ExplosionMixType.R3x2_diag;
                        }
                        else if (maxR == 4 && minR == 0)
                        {
                            if (aSlotY != bSlotY)
                                bombA.ExplosionMix = ExplosionMixType.R4x0_vert;
                            else
                                bombA.ExplosionMix = ExplosionMixType.R4x0_hor;
                        }
                        else if (maxR == 4 && minR == 1)
                        {
                            bombA.ExplosionMix = ExplosionMixType.R4x1_cross;
                        }
                        else if (maxR == 4 && minR == 2)
                        {
                            bombA.ExplosionMix = ExplosionMixType.R4x2_diag;
                        }
                        else if (maxR == 4 && minR == 3)
                        {
                            bombA.ExplosionMix = ExplosionMixType.R4x3_rad;
                        }

                        // Unlike the equal-radius switch, every unequal pair adds the same 2
                        // Energy, whatever radii it has.
                        bombA.Energy += 2;
                        
                        var logic = SessionAssistant.logic;
                        // Same factory pattern as the equal-radius case, but the object comes from
                        // the BombCollect pool.
                        var data = new CollectItemData { id = b.id, item = b.transform, bornPos = b.transform.position, objGenerator = () => PoolManager.Instance.BombCollect_Pool.GetObject().Spawn(null, Vector3.down * 100f).gameObject };
                        logic.Collect(data);

                        if (bombB.Charge < 2)
                        {
                            b.parentSlot.SetChip(a);
                            b.HideChip();
                        }
                        MonoSingleton<SessionAssistant>.Instance.EventCount += 1;
                        a.DestroyChip();
                        return true;
                    }
                }
            }
            return false;
        }

        #region new Explosion
        /// <summary>
        /// One slot an explosion reaches. The radial and diagonal passes store the Euclidean
        /// distance from the centre; the line passes store the distance along the row or column.
        /// </summary>
        public struct SlotDistance
        {
            public Slot slot;
            public float distance;
        }

        /// <summary>
        /// Each map helper adds to resList and never clears it. The radial pass always comes first
        /// because it does not check for duplicates, while the line and diagonal passes skip slots
        /// already in the list. Running a line pass before the radial one would leave slots listed
        /// twice.
        /// </summary>
        private static void GetExplosionMap_0_0_hor(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 1, resList);
            GetExplosionLineHor(sx, sy, resList);
        }

        private static void GetExplosionMap_0_0_vert(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 1, resList);
            GetExplosionLineVert(sx, sy, resList);
        }

        private static void GetExplosionMap_1_0_hor(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 2, resList);
            GetExplosionLineHor(sx, sy, resList);
        }

        private static void GetExplosionMap_1_0_vert(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 2, resList);
            GetExplosionLineVert(sx, sy, resList);
        }

        private static void GetExplosionMap_1_1(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 3, resList);
        }

        private static void GetExplosionMap_2_0_vert(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 3, resList);
            GetExplosionLineVert(sx, sy, resList);
        }

        private static void GetExplosionMap_2_0_hor(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 3, resList);
            GetExplosionLineHor(sx, sy, resList);
        }

        private static void GetExplosionMap_2_1(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 3, resList);
            GetExplosionLineHor(sx, sy, resList);
            GetExplosionLineVert(sx, sy, resList);
        }

        private static void GetExplosionMap_2_2(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 4, resList);
        }

        private static void GetExplosionMap_3_0_vert(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 4, resList);
            GetExplosionLineVert(sx, sy, resList);
        }

        private static void GetExplosionMap_3_0_hor(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 4, resList);
            GetExplosionLineHor(sx, sy, resList);
        }

        private static void GetExplosionMap_3_1(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 4, resList);
            GetExplosionLineHor(sx, sy, resList);
            GetExplosionLineVert(sx, sy, resList);
        }

        private static void GetExplosionMap_3_2(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 4, resList);
            GetExplosionLineHor(sx, sy, resList);
            GetExplosionLineVert(sx, sy, resList);
            GetExplosionDiagonal(sx, sy, resList);
        }

        private static void GetExplosionMap_3_3(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 5, resList);
        }

        private static void GetExplosionMap_4_0_vert(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 5, resList);
            GetExplosionLineVert(sx, sy, resList);
        }

        private static void GetExplosionMap_4_0_hor(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 5, resList);
            GetExplosionLineHor(sx, sy, resList);
        }

        private static void GetExplosionMap_4_1(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 5, resList);
            GetExplosionLineHor(sx, sy, resList);
            GetExplosionLineVert(sx, sy, resList);
        }

        private static void GetExplosionMap_4_2(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 5, resList);
            GetExplosionLineHor(sx, sy, resList);
            GetExplosionLineVert(sx, sy, resList);
            GetExplosionDiagonal(sx, sy, resList);
        }

        private static void GetExplosionMap_4_3(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 6, resList);
            GetExplosionLineHor(sx, sy, resList);
            GetExplosionLineVert(sx, sy, resList);
            GetExplosionDiagonal(sx, sy, resList);
        }

        private static void GetExplosionMap_4_4(int sx, int sy, List<SlotDistance> resList)
        {
            GetExplosionRadial(sx, sy, 7, resList);
        }

        /// <summary>
        /// The radius is raised by one and then widened by 1.06 before squaring. For radius 1 the
        /// effective radius is 2 and the limit is 2.12² ≈ 4.49, so offsets (2,0) and (1,1) are
        /// inside while (2,1), at 5, is outside. The centre slot and null slots are skipped, and
        /// the scan is clipped to the board.
        /// </summary>
        private static void GetExplosionRadial(int sx, int sy, int radius, List<SlotDistance> resList)
        {
            radius++;
            // width and height hold the last valid index, which is why the loops use <= and why
            // the -1 is needed.
            int width = MonoSingleton<FieldAssistant>.Instance.FieldWidth - 1;
            int height = MonoSingleton<FieldAssistant>.Instance.FieldHeight - 1;
            // Squaring the limit once lets each cell be tested on its squared distance. Mathf.Sqrt
            // runs only for cells that are kept.
            float simRadius = Mathf.Pow(radius * 1.06f, 2);
            for (int k = Mathf.Max(0, sx - radius); k <= Mathf.Min(width, sx + radius); k++)
            {
                for (int l = Mathf.Max(0, sy - radius); l <= Mathf.Min(height, sy + radius); l++)
                {
                    if (k == sx && l == sy)
                        continue;

                    float rad = Mathf.Pow(k - sx, 2) + Mathf.Pow(l - sy, 2);
                    if (rad > simRadius)
                        continue;

                    Slot slotAt = MonoSingleton<FieldAssistant>.Instance.GetSlot(k, l);
                    if (slotAt != null)
                    {
                        resList.Add(new SlotDistance { slot = slotAt, distance = Mathf.Sqrt(rad) });
                    }
                }
            }
        }

        /// <summary>
        /// Adds the whole row through the centre, leaving out the centre itself. The distance
        /// stored is |k - sx|. A slot already placed by the radial pass keeps its radial distance.
        /// </summary>
        private static void GetExplosionLineHor(int sx, int sy, List<SlotDistance> resList)
        {
            int width = MonoSingleton<FieldAssistant>.Instance.FieldWidth;
            for (int k = 0; k < width; k++)
            {
                if (k == sx)
                    continue;

                Slot slotAt = MonoSingleton<FieldAssistant>.Instance.GetSlot(k, sy);
                if (slotAt != null)
                {
                    if (resList.Exists(x => x.slot == slotAt) == false)
                        resList.Add(new SlotDistance { slot = slotAt, distance = Mathf.Abs(k - sx) });
                }
            }
        }

        /// <summary>
        /// The vertical counterpart of the row pass: the whole column at sx, with distance |l -
        /// sy|.
        /// </summary>
        private static void GetExplosionLineVert(int sx, int sy, List<SlotDistance> resList)
        {
            int height = MonoSingleton<FieldAssistant>.Instance.FieldHeight;
            for (int l = 0; l < height; l++)
            {
                if (l == sy)
                    continue;

                Slot slotAt = MonoSingleton<FieldAssistant>.Instance.GetSlot(sx, l);
                if (slotAt != null)
                {
                    if (resList.Exists(x => x.slot == slotAt) == false)
                        resList.Add(new SlotDistance { slot = slotAt, distance = Mathf.Abs(l - sy) });
                }
            }
        }

        /// <summary>
        /// Walks the four diagonal rays out from the centre to the board edges. The pre-increment
        /// in each loop condition means the first slot tested is the diagonal neighbour. A null
        /// slot does not end a ray; the walk goes on past it. Three steps out, the stored distance
        /// is √(9+9) ≈ 4.24.
        /// </summary>
        private static void GetExplosionDiagonal(int sx, int sy, List<SlotDistance> resList)
        {
            int width = MonoSingleton<FieldAssistant>.Instance.FieldWidth;
            int height = MonoSingleton<FieldAssistant>.Instance.FieldHeight;

            int k = sx;
            int l = sy;
            // Once ++k fails, the && short-circuits and l is not advanced, but the loop ends
            // there, so no slot is misread.
            while (++k < width && ++l < height)
            {
                Slot slotAt = MonoSingleton<FieldAssistant>.Instance.GetSlot(k, l);
                if (slotAt != null)
                {
                    if (resList.Exists(x => x.slot == slotAt) == false)
                    {
                        float rad = Mathf.Pow(k - sx, 2) + Mathf.Pow(l - sy, 2);
                        resList.Add(new SlotDistance { slot = slotAt, distance = Mathf.Sqrt(rad) });
                    }
                }
            }

            k = sx;
            l = sy;
            while (--k >= 0 && --l >= 0)
            {
                Slot slotAt = MonoSingleton<FieldAssistant>.Instance.GetSlot(k, l);
                if (slotAt != null)
                {
                    if (resList.Exists(x => x.slot == slotAt) == false)
                    {
                        float rad = Mathf.Pow(k - sx, 2) + Mathf.Pow(l - sy, 2);
                        resList.Add(new SlotDistance { slot = slotAt, distance = Mathf.Sqrt(rad) });
                    }
                }
            }

            k = sx;
            l = sy;
            while (--k >= 0 && ++l < height)
            {
                Slot slotAt = MonoSingleton<FieldAssistant>.Instance.GetSlot(k, l);
                if (slotAt != null)
                {
                    if (resList.Exists(x => x.slot == slotAt) == false)
                    {
                        float rad = Mathf.Pow(k - sx, 2) + Mathf.Pow(l - sy, 2);
                        resList.Add(new SlotDistance { slot = slotAt, distance = Mathf.Sqrt(rad) });
                    }
                }
            }

            k = sx;
            l = sy;
            while (++k < width && --l >= 0)
            {
                Slot slotAt = MonoSingleton<FieldAssistant>.Instance.GetSlot(k, l);
                if (slotAt != null)
                {
                    if (resList.Exists(x => x.slot == slotAt) == false)
                    {
                        float rad = Mathf.Pow(k - sx, 2) + Mathf.Pow(l - sy, 2);
                        resList.Add(new SlotDistance { slot = slotAt, distance = Mathf.Sqrt(rad) });
                    }
                }
            }
        }

        /// <summary>
        /// A single bomb uses the radial pass alone. Because GetExplosionRadial adds one to the
        /// radius, a radius-0 bomb still reaches the slots next to it.
        /// </summary>
        public static void GetExplosionMapForBomb(int sx, int sy, int radius, List<SlotDistance> slots)
        {
            GetExplosionRadial(sx, sy, radius, slots);
        }

        /// <summary>
        /// Chooses the map helpers that match the mix type. None, or any value not listed, leaves
        /// the caller's list as it was. The list is not cleared here, so a caller that reuses it
        /// must empty it first.
        /// </summary>
        public static void GetExplosionMapForMix(ExplosionMixType mixType, int sx, int sy, List<SlotDistance> slots)
        {
            switch (mixType)
            {
                case ExplosionMixType.R0x0_hor:
                    GetExplosionMap_0_0_hor(sx, sy, slots);
                    break;
                case ExplosionMixType.R0x0_vert:
                    GetExplosionMap_0_0_vert(sx, sy, slots);
                    break;
                case ExplosionMixType.R1x0_hor:
                    GetExplosionMap_1_0_hor(sx, sy, slots);
                    break;
                case ExplosionMixType.R1x0_vert:
                    GetExplosionMap_1_0_vert(sx, sy, slots);
                    break;
                case ExplosionMixType.R1x1_rad:
                    GetExplosionMap_1_1(sx, sy, slots);
                    break;
                case ExplosionMixType.R2x0_hor:
                    GetExplosionMap_2_0_hor(sx, sy, slots);
                    break;
                case ExplosionMixType.R2x0_vert:
                    GetExplosionMap_2_0_vert(sx, sy, slots);
                    break;
                case ExplosionMixType.R2x1_cross:
                    GetExplosionMap_2_1(sx, sy, slots);
                    break;
                case ExplosionMixType.R2x2_rad:
                    GetExplosionMap_2_2(sx, sy, slots);
                    break;
                case ExplosionMixType.R3x0_hor:
                    GetExplosionMap_3_0_hor(sx, sy, slots);
                    break;
                case ExplosionMixType.R3x0_vert:
                    GetExplosionMap_3_0_vert(sx, sy, slots);
                    break;
                case ExplosionMixType.R3x1_cross:
                    GetExplosionMap_3_1(sx, sy, slots);
                    break;
                case ExplosionMixType.R3x2_diag:
                    GetExplosionMap_3_2(sx, sy, slots);
                    break;
                case ExplosionMixType.R3x3_rad:
                    GetExplosionMap_3_3(sx, sy, slots);
                    break;
                case ExplosionMixType.R4x0_hor:
                    GetExplosionMap_4_0_hor(sx, sy, slots);
                    break;
                case ExplosionMixType.R4x0_vert:
                    GetExplosionMap_4_0_vert(sx, sy, slots);
                    break;
                case ExplosionMixType.R4x1_cross:
                    GetExplosionMap_4_1(sx, sy, slots);
                    break;
                case ExplosionMixType.R4x2_diag:
                    GetExplosionMap_4_2(sx, sy, slots);
                    break;
                case ExplosionMixType.R4x3_rad:
                    GetExplosionMap_4_3(sx, sy, slots);
                    break;
                case ExplosionMixType.R4x4_rad:
                    GetExplosionMap_4_4(sx, sy, slots);
                    break;
            }
        }

        /// <summary>
        /// Fixed points for each mix type, then scaled by multiplier and truncated toward zero.
        /// R3x0 with multiplier 1.5 gives (int)105 = 105, and R0x0 with 0.33 gives (int)6.6 = 6.
        /// Mixes that share a larger radius share a score, except that R4x4_rad ties R3x3_rad at
        /// 120.
        /// </summary>
        public static int GetExplosionPoints(ExplosionMixType ExplosionMix, int bombRadius, float multiplier = 1f)
        {
            int score = 0;
            switch (ExplosionMix)
            {
                case ExplosionMixType.R0x0_hor:
                case ExplosionMixType.R0x0_vert:
                    score = R1_TPOINT_SCORE;
                    break;
                case ExplosionMixType.R1x0_hor:
                case ExplosionMixType.R1x0_vert:
                    score = 30;
                    break;
                case ExplosionMixType.R1x1_rad:
                    score = R2_TPOINT_SCORE;
                    break;
                case ExplosionMixType.R2x0_hor:
                case ExplosionMixType.R2x0_vert:
                    score = 50;
                    break;
                case ExplosionMixType.R2x1_cross:
                    score = R3_TPOINT_SCORE;
                    break;
                case ExplosionMixType.R2x2_rad:
                    score = 80;
                    break;
                case ExplosionMixType.R3x0_hor:
                case ExplosionMixType.R3x0_vert:
                case ExplosionMixType.R4x0_hor:
                case ExplosionMixType.R4x0_vert:
                    score = 70;
                    break;
                case ExplosionMixType.R3x1_cross:
                case ExplosionMixType.R4x1_cross:
                    score = 80;
                    break;
                case ExplosionMixType.R3x2_diag:
                case ExplosionMixType.R4x2_diag:
                    score = 100;
                    break;
                case ExplosionMixType.R3x3_rad:
                case ExplosionMixType.R4x3_rad:
                case ExplosionMixType.R4x4_rad:
                    score = 120;
                    break;
                default:
                    // A plain bomb (None) is scored by its radius: 0 gives 10, 1 gives 20, 2 gives
                    // 40, and 3 or 4 gives 60. Radii of 5 or more match no branch and give 0, and
                    // a negative radius gives (r+1)*10.
                    if (bombRadius < 2)
                    {
                        score = (bombRadius + 1) * R0_TPOINT_SCORE;
                    }
                    else if (bombRadius == 2)
                    {
                        score = R2_TPOINT_SCORE;
                    }
                    else if (bombRadius == 3 || bombRadius == 4)
                    {
                        score = R3_TPOINT_SCORE;
                    }
                    break;
            }
            return (int)(score * multiplier);
        }

        /// <summary>
        /// Clears the whole board when two rainbows are mixed. Slots are sorted nearest first from
        /// the midpoint of the pair and then exploded one by one, with short pauses that make the
        /// blast spread outward. It calls Animate(1) and Matching(1) at the start and Animate(-1)
        /// and Matching(-1) after the last wait.
        /// </summary>
        protected IEnumerator RainbowMixExposionRoutine(Chip a, Chip b)
        {
            Slot slotA = a.parentSlot.slot;
            Slot slotB = b.parentSlot.slot;

            // Slot coordinates are ints, so this division truncates before the conversion to
            // Vector2. Slots at x 2 and 3 give a centre x of 2, not 2.5.
            Vector2 center = new Vector2((slotA.x + slotB.x) / 2, (slotA.y + slotB.y) / 2);

            // Sorting a copy leaves the order of FieldAssistant.allSlots untouched.
            List<Slot> slots = new List<Slot>(MonoSingleton<FieldAssistant>.Instance.allSlots);
            // The comparator subtracts squared distances. Because the centre has whole-number
            // coordinates, these differences are whole numbers and the int cast loses nothing;
            // slots at equal distance compare as 0.
            slots.Sort((Slot sA, Slot sB) => (int)(Mathf.Pow(sA.x - center.x, 2) + Mathf.Pow(sA.y - center.y, 2) - (Mathf.Pow(sB.x - center.x, 2) + Mathf.Pow(sB.y - center.y, 2))));

            MonoSingleton<SessionAssistant>.Instance.EventCount += 1;
            MonoSingleton<SessionAssistant>.Instance.Animate(1);
            MonoSingleton<SessionAssistant>.Instance.Matching(1);
            MonoSingleton<AudioAssistant>.Instance.Shot(Constants.BombCrushSounds[4]);

            PoolManager.Instance.RainbowMixCrushEffect_Pool.GetObject().Spawn(null, slotB.transform.position);
            // The shake is centred on this manager's own transform, not on the chips. Its reach is
            // 0.6 times the larger board side, so a 9x10 board gives 6.
            MonoSingleton<AnimationAssistant>.Instance.Explode(transform.position, Mathf.Max(MonoSingleton<FieldAssistant>.Instance.FieldWidth, MonoSingleton<FieldAssistant>.Instance.FieldHeight) * 0.6f, 20f, 0.3f);

            slotA.ProcessMatch();
            slotB.ProcessMatch();

            // The matched pair is processed first; after this short pause both rainbows are sent
            // to Collect and their game objects are destroyed.
            yield return new WaitForSeconds(0.1f);

            int farthestRing = 1;

            SessionAssistant.logic.Collect(new CollectItemData { id = (int)CollectItemId.Rainbow, bornPos = a.transform.position, item = a.transform, simple = true });
            SessionAssistant.logic.Collect(new CollectItemData { id = (int)CollectItemId.Rainbow, bornPos = b.transform.position, item = b.transform, simple = true });

            Destroy(a.gameObject);
            Destroy(b.gameObject);

            // Slots are visited in distance order from the midpoint, but ring is the square-ring
            // distance from slotB. A pause of 0.03 s happens only when a slot sets a new highest
            // ring. farthestRing starts at 1, so slots in rings 0 and 1 explode with no pause, and
            // the first ring-2 slot causes the first pause.
            foreach (Slot slot in slots)
            {
                slot.ProcessExplode();
                // waitChip stays set on every slot until the whole sweep ends, and the loop below
                // then clears them all in one pass.
                slot.waitChip = true;
                int ring = Mathf.Max(Mathf.Abs(slot.x - slotB.x), Mathf.Abs(slot.y - slotB.y));
                if (ring > farthestRing)
                {
                    farthestRing = ring;
                    yield return new WaitForSeconds(0.03f);
                }
            }

            for (int k = 0; k < slots.Count; k++)
            {
                Slot slot = slots[k];
                slot.waitChip = false;
            }

            // After waitChip is cleared, this last wait runs before the Animate and Matching
            // counts are lowered again.
            yield return new WaitForSeconds(0.3f);

            MonoSingleton<SessionAssistant>.Instance.Animate(-1);
            MonoSingleton<SessionAssistant>.Instance.Matching(-1);
        }

        /// <summary>
        /// Returns a pattern table from Bomb rather than a slot list. One bomb uses
        /// explosionMap[radius]. Two equal bombs below radius 4 use the table for radius + 1, and
        /// at 4 or more they get the one-row array {-1,-1}. Radii one apart map to
        /// mixExplosionMap[0] for a larger radius of 1, to [1] for 2, and to {-1,-1} for 4.
        /// </summary>
        public static int[,] GetExplosionMapForBomb(Bomb bombA, Bomb bombB = null)
        {
            if (bombB == null)
                return Bomb.explosionMap[bombA.Radius];
            else
            {
                if (bombA.Radius == bombB.Radius)
                {
                    if (bombA.Radius >= 4)
                        return new int[1, 2] { { -1, -1 } };
                    else
                        return Bomb.explosionMap[Mathf.Min(bombA.Radius + 1, 4)];
                }
                else
                {
                    if (Mathf.Abs(bombA.Radius - bombB.Radius) == 1)
                    {
                        int maxR = Mathf.Max(bombA.Radius, bombB.Radius);
                        if (maxR == 1)
                            return Bomb.mixExplosionMap[0];
                        else if (maxR == 2)
                            return Bomb.mixExplosionMap[1];
                        else if (maxR == 4)
                            return new int[1, 2] { { -1, -1 } };
                    }
                }
            }
            // Pairs not matched above end here with null: radii 2 and 3, any pair two or more
            // apart, and a larger radius of 3 or more whose difference is one but which is not
            // listed.
            return null;
        }

        #endregion

        #region new Booster Hammer
        /// <summary>
        /// Does nothing when no instance exists. The pause button is enabled as soon as the
        /// coroutine starts, not when it finishes, and it is skipped while
        /// FUEController.fueInProgress is not null.
        /// </summary>
        public static void ApplyHammerBoost(Slot slot)
        {
            if (BoostManager.Instance != null)
            {
                BoostManager.Instance.StartCoroutine(BoostManager.Instance.ApplyHammerBoosterRoutine(slot));
                if (FUEController.fueInProgress == null)
                    MonoSingleton<HUDController>.Instance.EnablePauseButton();
            }
        }

        /// <summary>
        /// Every early exit before the flag is set leaves everything unchanged: no effect is
        /// spawned, no booster is used, and neither RefreshBoosterButtons nor UnlockSwap runs. The
        /// hammer is refused on an obstacle, a color bottle, a "Juice" chip in an unlocked slot,
        /// and a transporter slot whose chip is missing or of type "Empty".
        /// </summary>
        private IEnumerator ApplyHammerBoosterRoutine(Slot slot)
        {
            if (_hammerBoosterInProgress)
            {
                yield break;
            }
            
            if (slot.GetObstacle())
            {
                yield break;
            }

            if (slot.GetTransporter())
            {
                if (slot.GetChip() == null || slot.GetChip().chipType == "Empty")
                {
                    yield break;
                }
            }

            if (slot.GetChip() && slot.GetChip().chipType == "Juice" && !MonoSingleton<FieldAssistant>.Instance.IsSlotLocked(slot))
            {
                yield break;
            }

            if (slot.GetColorBottle())
            {
                yield break;
            }

            // The flag is set only after every check has passed, so a refused tap never blocks a
            // later one.
            _hammerBoosterInProgress = true;

            var hammerEffect = PoolManager.Instance.HammerBoosterEffect_Pool.GetObject().Spawn(null, slot.transform.position);
            // One WaitForSeconds object serves both 0.5 s pauses: the one before the hit and the
            // one before cleanup.
            WaitForSeconds wait = new WaitForSeconds(0.5f);
            yield return wait;
            MonoSingleton<SessionAssistant>.Instance.EventCount += 1;
            // A rainbow chip in an unlocked slot is triggered, not just broken. The count covers
            // chip ids 0 to 6, and the strict > means a tie goes to the lower id. With counts 3,
            // 5, 5 for ids 0 to 2, id 1 is chosen. If no chip has an id below 7, index 0 is used.
            if (slot.GetChip() && slot.GetChip().powerup == Chip.PowerupType.Rainbow && !MonoSingleton<FieldAssistant>.Instance.IsSlotLocked(slot))
            {
                int[] counters = new int[7];
                foreach (Chip nc in MonoSingleton<FieldAssistant>.Instance.allChips)
                {
                    if (nc.id < 7)
                        counters[nc.id]++;
                }
                int maxIndex = 0; int max = 0;
                for (int i = 0; i < counters.Length; i++)
                {
                    if (counters[i] > max)
                    {
                        max = counters[i];
                        maxIndex = i;
                    }
                }

                slot.GetChip().GetComponent<Rainbow>().ActivateForChipsById(maxIndex);
                PoolManager.Instance.HammerBoosterCrushEffect_Pool.GetObject().Spawn(null, slot.transform.position);

                // Analytics are logged only when UseBooster returns true. DeselectBooster is
                // called either way.
                if (MonoSingleton<GameController>.Instance.UseBooster(BoosterType.Hammer))
                {
                    SessionAssistant.logic.AnalyticsCollector.OnUseBooster(BoosterType.Hammer);
                }
                MonoSingleton<GameController>.Instance.DeselectBooster(BoosterType.Hammer);

                // A hammer hit counts as the first move when no move has been made yet. The same
                // step follows a successful ProcessBooster below.
                if (!SessionAssistant.logic.IsFirstMoveMaked)
                {
                    SessionAssistant.logic.ProcessFirstMove();
                }
            }
            else if (slot.ProcessBooster(BoosterType.Hammer))
            {
                // Reached only when ProcessBooster returns true. When it returns false, nothing is
                // used or deselected, but the HUD refresh and UnlockSwap below still run.
                PoolManager.Instance.HammerBoosterCrushEffect_Pool.GetObject().Spawn(null, slot.transform.position);

                if (MonoSingleton<GameController>.Instance.UseBooster(BoosterType.Hammer))
                {
                    SessionAssistant.logic.AnalyticsCollector.OnUseBooster(BoosterType.Hammer);
                }
                MonoSingleton<GameController>.Instance.DeselectBooster(BoosterType.Hammer);

                if (!SessionAssistant.logic.IsFirstMoveMaked)
                {
                    SessionAssistant.logic.ProcessFirstMove();
                }
            }

            MonoSingleton<HUDController>.Instance.RefreshBoosterButtons();
            MonoSingleton<ControlAssistant>.Instance.UnlockSwap();

            // The second pause keeps the flag set a little longer, so another hammer cannot start
            // until the effect has been despawned.
            yield return wait;

            _hammerBoosterInProgress = false;
            hammerEffect.Despawn();
        }
        #endregion
    }
}
