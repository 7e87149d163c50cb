/*
 * Each click sends the named message to GlobalGraphicsSettings, passing the next entry of values,
 * or no argument when values is empty.
 */
using UnityEngine;

public class GraphicsSettingsButton : MonoBehaviour
{
	private int index;

	public int[] values;

	public string message;

	public void OnClick()
	{
		if (values.Length == 0)
		{
			PseudoSingleton<GlobalGraphicsSettings>.instance.SendMessage(message);
		}
		else
		{
			PseudoSingleton<GlobalGraphicsSettings>.instance.SendMessage(message, values[index]);
		}
		index++;
		// Wraps around after the last value; with an empty array the index returns to 0.
		if (index >= values.Length)
		{
			index = 0;
		}
	}
}
