/*
 * A drop notifier: Show and Hide turn its GameObject on or off and record that in Showing, and
 * SetStatus fills the status image.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropNotifier : MonoBehaviour
{
	public Image status;

	public Image icon;

	private bool showing;

	public bool Showing
	{
		get
		{
			return showing;
		}
		private set
		{
			showing = value;
		}
	}

	public void SetStatus(float amount)
	{
		// The amount is passed straight to the image, with no clamping here.
		status.fillAmount = amount;
	}

	public void Show()
	{
		Showing = true;
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		Showing = false;
		base.gameObject.SetActive(false);
	}
}
