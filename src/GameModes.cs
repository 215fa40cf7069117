using System;
using System.Collections.Generic;

internal static class GameModes
{
    /// <summary>
    /// Each mode plays five stages of ActionLevels.All, and its index is also its music track. The
    /// rules are made only once the Action scene has started, since ActionGameMode looks up the
    /// scene's MusicPlayer.
    /// </summary>
    public static readonly Dictionary<GameMode, Func<IGameModeRules>> Rules = new Dictionary<GameMode, Func<IGameModeRules>>
    {
        { GameMode.Action1, () => new ActionGameMode(0, 4, 0) },
        { GameMode.Action2, () => new ActionGameMode(5, 9, 1) },
        { GameMode.Action3, () => new ActionGameMode(10, 14, 2) },
        { GameMode.Action4, () => new ActionGameMode(15, 19, 3) },
        { GameMode.Action5, () => new ActionGameMode(20, 24, 4) },
    };

    public static GameMode NextToLoad;
    public static int FactronCountAtStart;

    public static bool HasFlag(Upgrade value, Upgrade flag)
    {
        return (value & flag) == flag;
    }

    /// <summary>
    /// 30 Factrons per tier, so a first tier costs exactly the balance at which
    /// PlayerData.IsUpgradeMenuEnabled opens the shop. Health, Shield, Speed, Time and Bomb take
    /// three bits each in tier order, so a bit's tier is its index mod 3 plus 1; Double, bit 15,
    /// comes out as tier 1.
    /// </summary>
    public static int GetCost(Upgrade upgrade)
    {
        var bit = 0;
        while ((int)upgrade >> bit > 1)
        {
            bit++;
        }
        return 30 * (bit % 3 + 1);
    }
}
