/// <summary>
/// Extends CheckboxButton with one Inspector flag, music; all behaviour is inherited.
/// </summary>
public class AudioButton : CheckboxButton
{
	public bool music;
}
