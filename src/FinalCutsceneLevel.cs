/// <summary>
/// Nobody is 0: the static CraterTowerExplosionCutscene.myLevel and a fresh save start there.
/// </summary>
public enum FinalCutsceneLevel
{
    Nobody,
    OnlyAlma,
    OnlyVana,
    OnlyRaquel,
    IrisAndVana,
    SavedRaquel
}
