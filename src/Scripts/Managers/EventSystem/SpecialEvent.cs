/*
 * One event entry. ClownEvents parses its date strings with invariant culture and only runs it
 * while isEnable is true and now lies inside the dates.
 */
using UnityEngine;

[System.Serializable]
public class SpecialEvent 
{
	public string EventName;
	public string StartDate;
	public string EndDate;
	public Sprite eventFlyer;

    public bool isEnable;

	public SpecialEvent( string eventName = "Classic", string startDate = "1/1/0001", string endDate = "1/1/0001", bool _isEnable = false, Sprite _flyer = null )
	{
		EventName = eventName;
		StartDate = startDate;
		EndDate   = endDate;
		eventFlyer = _flyer;
        isEnable = _isEnable;
    }
}
