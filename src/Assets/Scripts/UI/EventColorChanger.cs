/*
 * On each game start, tints the first color component found on this object with EventUiColor
 * during event play, or white otherwise. Components are checked in the order Image,
 * TextMeshProUGUI, TextMesh, SpriteRenderer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventColorChanger : MonoBehaviour
{
	private Color defaultColor;

	public Color EventUiColor;

	private void OnEnable()
	{
		// The object listens only while enabled, so one that is disabled at game start keeps its
		// previous color.
		GameManager.OnGameStart += ChangeColor;
	}

	private void OnDisable()
	{
		GameManager.OnGameStart -= ChangeColor;
	}

	private void Awake()
	{
		// The default is plain white, not the component's starting color, so any other starting
		// color becomes white on a non-event start.
		defaultColor = Color.white;
	}

	private void ChangeColor()
	{
		if (GameManager.Instance.isEventPlayActive)
		{
			if (GetComponent<Image>())
			{
				GetComponent<Image>().color = EventUiColor;
			}
			else if (GetComponent<TextMeshProUGUI>())
			{
				GetComponent<TextMeshProUGUI>().color = EventUiColor;
			}
			else if (GetComponent<TextMesh>())
			{
				GetComponent<TextMesh>().color = EventUiColor;
			}
			else if (GetComponent<SpriteRenderer>())
			{
				GetComponent<SpriteRenderer>().color = EventUiColor;
			}
		}
		else if (GetComponent<Image>())
		{
			GetComponent<Image>().color = defaultColor;
		}
		else if (GetComponent<TextMeshProUGUI>())
		{
			GetComponent<TextMeshProUGUI>().color = defaultColor;
		}
		else if (GetComponent<TextMesh>())
		{
			GetComponent<TextMesh>().color = defaultColor;
		}
		else if (GetComponent<SpriteRenderer>())
		{
			GetComponent<SpriteRenderer>().color = defaultColor;
		}
	}
}
