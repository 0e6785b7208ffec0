/*
 * Asset listing the special events, which ClownEvents scans in this order.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EventData", menuName = "EventSystem/EventData")]
public class EventData : ScriptableObject
{
	public List<SpecialEvent> Events = new List<SpecialEvent>();

}
