/*
 * A press button that reports its state through OnPrimaryButtonStatus: None on enable, Down on
 * press, Pressing every frame while held, Up on release. Releases within 0.1 s of the press also
 * raise OnPrimaryButtonClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PrimaryButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public enum ButtonStatus
	{
		None,
		Down,
		Pressing,
		Up
	}

	public delegate void PrimaryButtonPressEvent(ButtonStatus status);

	public delegate void PrimaryButtonClickEvent();

	[SerializeField]
	private Image buttonImage;

	[SerializeField]
	private Sprite normalSprite;

	[SerializeField]
	private Sprite pressedSprite;

	[SerializeField]
	private Image iconImage;

	private float downTime;

	private bool isTouching;

	private ButtonStatus status;

	public Sprite sprite
	{
		get
		{
			return iconImage.sprite;
		}
		set
		{
			iconImage.sprite = value;
		}
	}

	/// <summary>
	/// Every assignment raises the event, even with an unchanged value, so held presses send
	/// Pressing every frame.
	/// </summary>
	private ButtonStatus Status
	{
		get
		{
			return status;
		}
		set
		{
			status = value;
			if (OnPrimaryButtonStatus != null)
			{
				OnPrimaryButtonStatus(value);
			}
		}
	}

	public static event PrimaryButtonPressEvent OnPrimaryButtonStatus;

	public static event PrimaryButtonClickEvent OnPrimaryButtonClick;

	private void OnEnable()
	{
		Status = ButtonStatus.None;
		isTouching = false;
		buttonImage.sprite = normalSprite;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		downTime = Time.time;
		isTouching = true;
		Status = ButtonStatus.Down;
		buttonImage.sprite = pressedSprite;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		isTouching = false;
		Status = ButtonStatus.Up;
		buttonImage.sprite = normalSprite;
		// A press at 2.00 s released at 2.05 s counts as a click; one released at 2.15 s does not.
		if (Time.time - downTime < 0.1f && OnPrimaryButtonClick != null)
		{
			OnPrimaryButtonClick();
		}
	}

	private void Update()
	{
		// Because Update runs between down and up, even a short tap usually sends Pressing before
		// Up.
		if (isTouching)
		{
			Status = ButtonStatus.Pressing;
		}
	}
}
