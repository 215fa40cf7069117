/*
 * Level rule hooks, each passed the current LevelState: setup and start, bomb expiry, a Number
 * leaving bounds, collisions, per-frame update and completion.
 */
using UnityEngine;

internal interface ILevelRules
{
    void Setup(LevelState state);
    void Start(LevelState state);
    void OnBombExpired(LevelState state, Bomb bomb);
    void OnBoundsExited(LevelState state, Number number);
    void NumberCollidedWithNumber(LevelState state, Number left, Number right);
    void NumberCollidedWithOther(LevelState state, Number left, Collider collider);
    void Update(LevelState state);
    void LevelCompleted(LevelState state);
}
