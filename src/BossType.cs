/// <summary>
/// Boss kinds, with None as the zero default value.
/// </summary>
internal enum BossType
{
    None = 0,
    Speedball = 1,
    Bombatron = 2,
    FinalBoss = 3,
}
