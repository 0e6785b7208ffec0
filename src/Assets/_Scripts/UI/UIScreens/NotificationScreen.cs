using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

// Pop-up messages with a title and a text (a star earned for a zombie or a chicken ...). Pushed messages wait in a
// queue and are shown one after the other, each for showDuration seconds. The object itself stays active, with its
// CanvasGroup (GameScreen hides it for screenshots); only the popup child is switched on and off.
[RequireComponent(typeof(CanvasGroup))]
public class NotificationScreen : MonoBehaviour
{
	private static NotificationScreen instance;

	public static NotificationScreen Instance
	{
		get { return instance; }
	}

	public GameObject popup;
	public TextMeshProUGUI titleText;
	public TextMeshProUGUI messageText;
	public float showDuration = 2.5f;

	private Queue<string[]> notificationQueue = new Queue<string[]>();
	private bool isShowing;

	private void Awake()
	{
		instance = this;
		popup.SetActive(false);
	}

	private void OnDisable()
	{
		notificationQueue.Clear();
		isShowing = false;
		popup.SetActive(false);
	}

	private void Update()
	{
		if (notificationQueue.Count > 0 && !isShowing)
		{
			StartCoroutine(ShowNotification(notificationQueue.Dequeue()));
		}
	}

	public void PushNotification(string title, string text)
	{
		notificationQueue.Enqueue(new string[] { title, text });
	}

	private IEnumerator ShowNotification(string[] notification)
	{
		isShowing = true;

		titleText.text = notification[0];
		messageText.text = notification[1];
		popup.SetActive(true);

		yield return new WaitForSeconds(showDuration);

		popup.SetActive(false);
		isShowing = false;
	}
}
