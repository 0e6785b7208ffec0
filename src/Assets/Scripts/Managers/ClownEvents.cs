/*
 * Picks the active seasonal event and tells listeners about it. Awake first copies remote on/off
 * flags into the event list, then sets a default "Classic" event whose flag is off. It then takes
 * the first listed event that is enabled and inside its date window, stores it in CurrentEvent and
 * raises onSpecialEvent. Update keeps EventDateCounter set to the time left on that event while it
 * is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using DalraVo;
using System.Linq;
using DalraVo.RemoteSettings;

public class ClownEvents : MonoBehaviour
{
	private static ClownEvents _instance;
	public EventData EventDataConfig;

	[HideInInspector] public SpecialEvent 	CurrentEvent;
	public static Action<SpecialEvent> 		onSpecialEvent;

	[HideInInspector] public DateTime		EventDateCounter;

	private bool 							isEventCompleted = false;

	public static ClownEvents Instance
	{
		get
		{
			return _instance;
		}
	}

	private void FireOnSpecialEvent( SpecialEvent data )
	{
		if ( onSpecialEvent != null )
		{
			onSpecialEvent( data );
		}
	}

	/// <summary>
	/// Saved in PlayerPrefs, and reads true until it is set otherwise.
	/// </summary>
	public bool isEventSystemAvailable
	{
		get
		{
			return PlayerPrefs.GetInt( "isEventSystemAvailable", 1 ) == 1;
		}
		set
		{
			PlayerPrefs.SetInt ( "isEventSystemAvailable", value == true ? 1 : 0 );
		}
	}
	private void OnEnable()
	{		
	}

	private void Awake()
	{
		_instance = this;
		UpdateEventDataFromRemote ();

		CurrentEvent	= new SpecialEvent( "Classic", "1/1/0001", "1/1/0001", false );

		CheckEvent();
	}

	void Update()
	{
		EventDateChecker( CurrentEvent );		
	}

	IEnumerator WaitForRequest ( WWW www )
	{
		yield return www;
		if ( www.error == null )
		{
			try
			{
				CheckEvent( www.text );
			}
			catch ( Exception e )
			{
				Debug.Log( e.Message );
				yield break;
			}
		}
		else
		{
			Debug.Log ( www.error );
		}
	}

	private void UpdateEventDataFromRemote(){

		for (int i = 0; i < EventDataConfig.Events.Count; i++) {

			// Finds the single remote season whose name appears inside this event's name;
			// SingleOrDefault throws if two seasons match.
			SeasonSetting data = RemoteSettingsUtility.Instance.GeneralConfig.gameConfig.clownSeasonSettings.seasons.SingleOrDefault(s => EventDataConfig.Events [i].EventName.Contains(s.seasonName));
			if (data.seasonName != null) {

				EventDataConfig.Events [i].isEnable = data.isEventActive;
			}
		}
	}

	private void CheckEvent( string jsonString )
	{
	}
	
	public void CheckEvent()
	{
		// List order decides which of two overlapping events wins, since the loop stops at the
		// first match.
		foreach ( SpecialEvent _item in EventDataConfig.Events )
		{
			if ( EventDateChecker( _item ) )
 			{
				CurrentEvent = _item;
				FireOnSpecialEvent( CurrentEvent );

				break;
			}
		}
	}

	/// <summary>
	/// True when the event is enabled and start &lt; now &lt;= end. On success EventDateCounter
	/// holds the remaining span as ticks, so 2 h 30 min left reads as Hour 2, Minute 30.
	/// </summary>
	private bool EventDateChecker( SpecialEvent _event )
	{
		if ( 
			DateTime.Compare( Convert.ToDateTime( _event.EndDate, System.Globalization.CultureInfo.InvariantCulture ), DateTime.Now ) >= 0 &&
			DateTime.Compare( Convert.ToDateTime( _event.StartDate, System.Globalization.CultureInfo.InvariantCulture ), DateTime.Now ) < 0 && _event.isEnable )	{
				EventDateCounter = new DateTime((Convert.ToDateTime(_event.EndDate, System.Globalization.CultureInfo.InvariantCulture) - DateTime.Now).Ticks);

				return true;
		}
		return false;
	}
}
