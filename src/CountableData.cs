/// <summary>
/// A named counter kept in the save, such as how many dream glasses fragments were handed in.
/// </summary>
[System.Serializable]
public class CountableData
{
	public string countableName;
	public int numberGiven;
}
