/*
 * Shows a one-time popup flyer for the current event when the scene starts, unless the event is
 * named "Classic". Whether the flyer was shown is stored per event in PlayerPrefs. The close
 * button plays the closing animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventFlyerController : MonoBehaviour
{
	private static EventFlyerController _instance;

	private Animator flyerAnimator;

	public Button CloseButton;

	public RectTransform FlyerBorder;

	public Image EventFlyer;

	public static EventFlyerController Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// The PlayerPrefs key includes the event name, so each event has its own flag, stored as the
	/// int 1 or 0.
	/// </summary>
	public bool isEventFlyerShowed
	{
		get
		{
			return PlayerPrefs.GetInt("is" + ClownEvents.Instance.CurrentEvent.EventName + "FlyerShowed", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("is" + ClownEvents.Instance.CurrentEvent.EventName + "FlyerShowed", value ? 1 : 0);
		}
	}

	private void Awake()
	{
		_instance = this;
		flyerAnimator = GetComponent<Animator>();
	}

	private void Start()
	{
		CloseButton.onClick.AddListener(Handle_CloseButton);
		ShowEventFlyer();
	}

	public void ShowEventFlyer()
	{
		// A "Classic" event only clears the flag, so every other event's flag stays as it was.
		if (!ClownEvents.Instance.CurrentEvent.EventName.Equals("Classic") && !isEventFlyerShowed)
		{
			if (ClownEvents.Instance.CurrentEvent.eventFlyer != null)
			{
				FlyerBorder.sizeDelta = ClownEvents.Instance.CurrentEvent.eventFlyer.rect.size;
				EventFlyer.sprite = ClownEvents.Instance.CurrentEvent.eventFlyer;
			}
			else
			{
				// With no flyer sprite, the image shows an empty black sprite, and the border
				// keeps its previous size.
				EventFlyer.sprite = new Sprite();
				EventFlyer.color = Color.black;
			}
			// Layer -1 and time 0 restart the open animation from its first frame.
			flyerAnimator.Play("EventPopupOpen", -1, 0f);
			isEventFlyerShowed = true;
		}
		else if (ClownEvents.Instance.CurrentEvent.EventName.Equals("Classic"))
		{
			isEventFlyerShowed = false;
		}
	}

	private void Handle_CloseButton()
	{
		flyerAnimator.Play("EventPopupClose", -1, 0f);
	}
}
