/*
 * Defines the fixed, ordered table of action stages that ActionGameMode indexes by stage number,
 * so an entry's position is its stage index. Each entry is built with an object initializer on
 * ActionLevel. Any field an entry leaves out keeps that class's default: a FactorCount of 1, an
 * empty Features dictionary, no boss and no tutorial. The table has twenty-five entries, numbered
 * 0 to 24 by the comment above each one, and places tutorial, boss and defense stages at fixed
 * positions among the ordinary stages.
 */
using System.Collections.Generic;

/// <summary>
/// The class is static and the field is readonly, so the array is built once during type
/// initialization and shared by every game mode. Readonly only stops the field from being
/// reassigned. Its elements and their dictionaries can still be changed, and any code that edits an
/// entry changes it for every later use in the same process.
/// </summary>
internal static class ActionLevels
{
    /// <summary>
    /// The order of entries matters. ActionGameMode takes a starting and an ending index into this
    /// array and compares its stage counter against All.Length to decide whether another level
    /// exists. It also offsets each new level by its distance from the start. Inserting or removing
    /// an entry therefore shifts every later stage's index and any caller's range. Tutorial entries
    /// sit at 0 and 10, boss entries at 4, 14 and 24, and defense entries at 9, 19 and 24, with 19
    /// also slow. Squares-only entries sit at 5, 16 and 21. Primes start as just 2 and widen to
    /// include 7 from entry 7, 11 from entry 15 and 13 from entry 20.
    /// </summary>
    public static readonly ActionLevel[] All = new[]
    {
        // 0
        new ActionLevel
        {
            // Entry 0 assigns a plain int array to ExplicitAsteroids, which relies on an implicit
            // conversion from int[] to Maybe<int[]>. Entry 10 repeats the same values with a
            // different tutorial type and a FactorCount of 2. A key such as Asteroids|Fast
            // combines two flags into one value, and that value is a separate dictionary key from
            // plain Asteroids, so a level can list both with their own integers. Entry 14 sets
            // only primes and a boss, so its Features stay empty and its FactorCount stays 1.
            // Adding the same key twice in one initializer throws during type initialization.
            Primes = new[] {2},
            ExplicitAsteroids = new[] {4, 16},
            LevelTutorialType = TutorialType.Basic,
        },
        // 1
        new ActionLevel
        {
            Primes = new[] {2, 3},
            FactorCount = 2,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids, 5 },
                { ActionFeature.Asteroids|ActionFeature.Fast, 1 },
            },
        },
        // 2
        new ActionLevel
        {
            Primes = new[] {2, 3, 5},
            FactorCount = 2,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids, 4 },
                { ActionFeature.Asteroids|ActionFeature.Fast, 3 },
            },
        },
        // 3
        new ActionLevel
        {
            Primes = new[] {2, 3, 5},
            FactorCount = 3,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids, 3 },
                { ActionFeature.Asteroids|ActionFeature.Fast, 2 },
                { ActionFeature.Lasers, 1 },
            },
        },
        // 4
        new ActionLevel
        {
            Primes = new[] {2, 3, 5},
            FactorCount = 3,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids, 4 },
            },
            LevelBossType = BossType.Speedball,
        },
        // 5
        new ActionLevel
        {
            Primes = new[] {2, 3, 5},
            FactorCount = 2,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids, 3 },
                { ActionFeature.Asteroids|ActionFeature.Fast, 1 },
                { ActionFeature.ArmoredAsteroids, 3 },
            },
            SquaresOnly = true,
        },
        // 6
        new ActionLevel
        {
            Primes = new[] {2, 3, 5},
            FactorCount = 3,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids, 2 },
                { ActionFeature.Lasers, 2 },
                { ActionFeature.ArmoredAsteroids, 3 },
            },
        },
        // 7
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 7},
            FactorCount = 2,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids, 3 },
                { ActionFeature.Asteroids|ActionFeature.Fast, 1 },
                { ActionFeature.Shooters, 3 },
            },
        },
        // 8
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 7},
            FactorCount = 3,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids, 2 },
                { ActionFeature.Lasers, 1 },
                { ActionFeature.ArmoredAsteroids, 2 },
                { ActionFeature.Shooters, 2 },
            },
        },
        // 9
        new ActionLevel()
        {
            Primes = new[] { 2, 3, 5 },
            FactorCount = 3,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids, 12 },
            },
            IsDefense = true,
        },
        // 10
        new ActionLevel
        {
            Primes = new[] {2},
            FactorCount = 2,
            ExplicitAsteroids = new[] {4, 16},
            LevelTutorialType = TutorialType.Bomb,
        },
        // 11
        new ActionLevel
        {
            Primes = new[] {2, 3, 5},
            FactorCount = 3,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.FullyShieldedAsteroids, 4 },
                { ActionFeature.Bombs, 3 },
            },
        },
        // 12
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 7},
            FactorCount = 3,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids|ActionFeature.Fast, 2 },
                { ActionFeature.Lasers, 2 },
                { ActionFeature.ArmoredAsteroids, 2 },
            },
        },
        // 13
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 7},
            FactorCount = 3,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Lasers, 2 },
                { ActionFeature.Shooters, 1 },
                { ActionFeature.FullyShieldedAsteroids, 4 },
                { ActionFeature.Bombs, 3 },
            },
        },
        // 14
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 7},
            LevelBossType = BossType.Bombatron,
        },
        // 15
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 11},
            FactorCount = 2,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids|ActionFeature.Fast, 4 },
                { ActionFeature.DoubleShooters, 3 },
            },
        },
        // 16
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 7, 11},
            FactorCount = 2,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Shooters, 3 },
                { ActionFeature.ArmoredAsteroids, 4 },
            },
            SquaresOnly = true,
        },
        // 17
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 11},
            FactorCount = 3,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.DoubleShooters, 4 },
                { ActionFeature.FullyShieldedAsteroids, 3 },
                { ActionFeature.Bombs, 3 },
            },
        },
        // 18
        new ActionLevel
        {
            Primes = new[] {2, 3, 5},
            FactorCount = 5,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Lasers, 2 },
                { ActionFeature.DoubleShooters, 3 },
                { ActionFeature.ArmoredAsteroids, 2 },
            },
        },
        // 19
        new ActionLevel()
        {
            Primes = new[] { 2, 3, 5 },
            FactorCount = 4,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids, 6 },
                { ActionFeature.DoubleShooters, 6 },
            },
            IsDefense = true,
            IsSlowDefense = true,
        },
        // 20
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 13},
            FactorCount = 2,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Lasers, 4 },
                { ActionFeature.ArmoredAsteroids, 3 },
            },
        },
        // 21
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 7, 11},
            FactorCount = 2,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.FullyShieldedShooters, 6 },
                { ActionFeature.Bombs, 3 },
            },
            SquaresOnly = true,
        },
        // 22
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 13},
            FactorCount = 3,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Asteroids|ActionFeature.Fast, 2 },
                { ActionFeature.Lasers, 2 },
                { ActionFeature.DoubleShooters, 1 },
            },
        },
        // 23
        new ActionLevel
        {
            Primes = new[] {2, 3, 5, 13},
            FactorCount = 3,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.DoubleShooters, 7 },
            },
        },
        // 24
        new ActionLevel()
        {
            Primes = new[] { 2, 3, 5 },
            FactorCount = 4,
            Features = new Dictionary<ActionFeature, int>
            {
                { ActionFeature.Shooters, 2 },
                { ActionFeature.DoubleShooters, 4 },
            },
            LevelBossType = BossType.FinalBoss,
            IsDefense = true,
        },
    };
}
