/// <summary>
/// Physics layers by their Unity layer number: the value is compared with GameObject.layer and
/// shifted into masks (1 &lt;&lt; (int)layer).
/// </summary>
public enum Layers
{
    ground = 8,
    Player = 10,
    Enemies = 12,
    EnemyHitBoss = 18
}
