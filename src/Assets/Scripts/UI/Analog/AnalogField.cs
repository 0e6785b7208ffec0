/*
 * Widens the stick's touch area: a pointer entering this field while the stick is idle is passed
 * on to the stick, and drags over the field are handed to the stick.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AnalogField : MonoBehaviour, IPointerEnterHandler, IDragHandler
{
	public AnalogController analogController;

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!analogController.analogData.isActive)
		{
			// Setting pointerEnter to the stick's object makes the check in
			// AnalogController.OnPointerEnter pass.
			eventData.pointerEnter = analogController.gameObject;
			analogController.OnPointerEnter(eventData);
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		eventData.pointerDrag = analogController.gameObject;
	}
}
