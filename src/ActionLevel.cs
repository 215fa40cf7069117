/*
 * Holds the settings for one action stage: a prime set, factor count, optional explicit asteroid
 * values, per-feature integers, and tutorial, boss and defense flags.
 */
using Impeller;
using System.Collections.Generic;

internal sealed class ActionLevel
{
    public int[] Primes = new int[0];
    public int FactorCount = 1;
    public Maybe<int[]> ExplicitAsteroids = Maybe.Nothing;
    public Dictionary<ActionFeature, int> Features = new Dictionary<ActionFeature, int>();
    public TutorialType LevelTutorialType = TutorialType.None;
    public bool IsDefense = false;
    public bool SquaresOnly = false;
    public BossType LevelBossType = BossType.None;
    public bool IsSlowDefense = false;
}
