/// <summary>
/// Log event kinds with explicit values, covering level, combat, pickup, upgrade and debug-reset
/// events.
/// </summary>
public enum LogEvent
{
    LevelStarted = 0,
    LevelEnded = 1,

    PlayerDamaged = 2,
    EnemyDamaged = 3,
    EnemyDestroyed = 4,
    FactorPickedUp = 5,

    UpgradePurchased = 6,

	DebugResetProfile = 7,
}
