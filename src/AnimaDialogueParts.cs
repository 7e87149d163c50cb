/// <summary>
/// Fourteen dialogue parts numbered from 0 in declared order; FinalBoss1 is 0, the value of an
/// unset field.
/// </summary>
public enum AnimaDialogueParts
{
    FinalBoss1,
    FinalBoss2,
    FinalBoss3,
    Ending1,
    Boss1,
    Morgana,
    Boss2,
    Boss3,
    Boss4,
    Boss4b,
    WeaponWarning,
    SecretBossWarning,
    SecretTransformationWithSword,
    SecretTransformationWithoutSword
}
