/// <summary>
/// Pairs an enemy name ID with an index, which the constructor starts at zero.
/// </summary>
public class DropInfo
{
    public string enemyNameID;
    public int index;

    public DropInfo(string newName)
    {
        enemyNameID = newName;
        index = 0;
    }
}
