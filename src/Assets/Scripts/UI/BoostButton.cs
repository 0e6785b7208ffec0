/*
 * A hold button that is pressed while a pointer is over it, swapping its sprite to match, with a
 * separate bar image filled through SetFill.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BoostButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	private bool isTouching;

	[SerializeField]
	private Image buttonImage;

	[SerializeField]
	private Sprite normalSprite;

	[SerializeField]
	private Sprite pressedSprite;

	[SerializeField]
	private Image barImage;

	public bool IsTouching
	{
		get
		{
			return isTouching;
		}
		// The setter swaps the sprite as well, so the shown state always follows IsTouching.
		private set
		{
			isTouching = value;
			if (value)
			{
				buttonImage.sprite = pressedSprite;
			}
			else
			{
				buttonImage.sprite = normalSprite;
			}
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		IsTouching = false;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		IsTouching = true;
	}

	private void OnEnable()
	{
		// Enabling or disabling resets the button, so one hidden while held does not come back
		// pressed.
		IsTouching = false;
	}

	private void OnDisable()
	{
		IsTouching = false;
	}

	public void SetFill(float val)
	{
		// Values are clamped to 0..1, so 1.3 fills the bar completely and -0.2 empties it.
		barImage.fillAmount = Mathf.Clamp01(val);
	}
}
