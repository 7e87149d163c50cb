/*
 * One step of a volume bar: clicking it, or entering it with the left mouse button held, sets the
 * popup's volume to this step's value, so dragging across the bar works.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VolumeBarMouseDetector : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler
{
	public VolumeLevelPopup myPopup;
	
	public int volume;

	public void OnPointerClick(PointerEventData data)
	{
		this.myPopup.SetVolumeTo(this.volume);
	}

	public void OnPointerEnter(PointerEventData data)
	{
		if (Input.GetMouseButton(0))
		{
			this.myPopup.SetVolumeTo(this.volume);
		}
	}
}
