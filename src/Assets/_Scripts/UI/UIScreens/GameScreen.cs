/*
 * Drives the in-game HUD: a minimap pointer, area indicator, ammo, alive and kill counters, event
 * counters and power-up items. It also runs a screenshot button that slides out and back on timers
 * and hides the HUD while a capture runs. The game-over sequence ends in the result screen. Awake
 * sets the static instance and screenshot layout, ShowScreen starts a round's UI, and HideScreen
 * resets the power-up items.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameScreen : UIScreen
{
	private static GameScreen _instance;

	public static GameScreen Instance
	{
		get { return _instance; }
	}

	public RectTransform CharacterPointer;

	public RectTransform areaIndicator;
	private Vector2 initialAreaIndicatorSize;           //원래 크기
	public Transform ammoInfo;

	public Text ammoAmountText;

	public Text aliveCount;
	public Text killCount;
	public Text easterEggCount;
	public Text goldenEggCount;
	public Text halloweenCandy;

	public CanvasGroup ControllerContainer;
	public CanvasGroup MidGroupContainer;
	public RectTransform topRight;
	public RectTransform topLeft;
	public GameObject InventoryWeb;

	public Button takeScreenshot;
	public Animator screenshotAnim;
	public RectTransform screenshotHolderRect;
	public RawImage screenshotImage;

	[HideInInspector] public RectTransform ssButtonRect;
	[HideInInspector] public Vector2 startingPos;
	private Vector2 endPos;

	private bool isOpen = false;

	public List<PowerUpItem> powerUps;

	private WaitForSeconds wf1s = new WaitForSeconds(1f);
	private WaitForEndOfFrame wfef = new WaitForEndOfFrame();
	private WaitForSeconds wf5s = new WaitForSeconds(5f);

	private Vector2 widthStart = new Vector2(580f, 128f);
	private Vector2 widthEnd = new Vector2(390f, 128f);

	private void Awake()
	{
		_instance = this;

		ssButtonRect = takeScreenshot.transform as RectTransform;

		// A click starts the capture, flags the screenshot so EndGameDelay adds a scoreboard shot,
		// and snaps the button back; startingPos is read at click time, so its assignment below
		// still applies.
		takeScreenshot.onClick.AddListener(() =>
		{
			StartCoroutine(TakeScreenshot());
			GameManager.Instance.screenshotTaken = true;
			ssButtonRect.anchoredPosition = startingPos;
		});

		WebGlConfigtarions();

		startingPos = ssButtonRect.anchoredPosition;
		endPos = new Vector2(-195f, startingPos.y);
		
		// The integer division rounds the canvas height down to a multiple of 5 for the width,
		// e.g. height 1083 gives 1083 / 5 = 216, times 5 = 1080.
		screenshotHolderRect.sizeDelta = new Vector2((int)Values.Instance.uiCanvasRect.sizeDelta.y / 5 * 5, Values.Instance.uiCanvasRect.sizeDelta.y);
	}

	private void Update()
	{
		SetCharacterPointerPosition();
	}

	protected override void ShowScreen()
	{
		base.ShowScreen();

		GameManager.Instance.GameFlag = true;

		ssButtonRect.anchoredPosition = startingPos;
		// Normalized time 1 jumps to the clip's end pose; TakeScreenshot replays it from 0.
		screenshotAnim.Play("TakeScreenshot", 0, 1);

		takeScreenshot.enabled = true;
		StartCoroutine(WaitForButtonMove(endPos, 0.3f));

		SetEventIndicator();
	}

	/// <summary>
	/// Waits 5 s, slides the button to end, holds it there 5 s, then slides it back to startingPos.
	/// </summary>
	IEnumerator WaitForButtonMove(Vector2 end, float seconds)
	{
		yield return wf5s;

		isOpen = true;
		yield return StartCoroutine(MoveOverSeconds(startingPos, end, seconds));

		yield return wf5s;

		isOpen = false;
		yield return StartCoroutine(MoveOverSeconds(end, startingPos, seconds));
	}

	/// <summary>
	/// Lerps by elapsed/seconds each end of frame; the last frame's delta usually overshoots, so
	/// the final assignment lands exactly on end.
	/// </summary>
	IEnumerator MoveOverSeconds(Vector2 start, Vector2 end, float seconds)
	{
		float elapsedTime = 0;

		while (elapsedTime <= seconds)
		{
			ssButtonRect.anchoredPosition = Vector2.Lerp(start, end, elapsedTime / seconds);

			elapsedTime += Time.deltaTime;
			yield return wfef;
		}
		ssButtonRect.anchoredPosition = end;
	}

	public void ShowAmmoInfo()
	{
		ammoInfo.gameObject.SetActive(true);
	}

	public void HideAmmoInfo()
	{
		ammoInfo.gameObject.SetActive(false);
	}

	public void SetAmmoAmountText(int amount)
	{
		ammoAmountText.text = amount.ToString();
	}

	/// <summary>
	/// Only the first item with a matching type is incremented; an unmatched type is ignored.
	/// </summary>
	public void AddPowerUp(PowerUpType powerUpType)
	{
		for (int i = 0; i < powerUps.Count; i++)
		{
			if (powerUps[i].PowerUpType == powerUpType)
			{
				powerUps[i].IncreaseCount();
				break;
			}
		}
	}

	protected override void HideScreen()
	{
		base.HideScreen();

		for (int i = 0; i < powerUps.Count; i++)
		{
			powerUps[i].ResetItem();
		}
	}

	public void SetAreaIndicatorPergentage(float pergentage)
	{
		// The original size is captured lazily on the first call, with zero meaning not yet
		// stored; e.g. 50 then gives half of it.
		if(initialAreaIndicatorSize == Vector2.zero)
		{
			initialAreaIndicatorSize = areaIndicator.sizeDelta;
		}
		areaIndicator.sizeDelta = initialAreaIndicatorSize * pergentage / 100.0f;
	}
	public void SetAliveCount(int count)
	{
		aliveCount.text = count.ToString();
	}
	public void SetKillCount(int count)
	{
		killCount.text = count.ToString();
	}

	private void SetEventIndicator()
	{
		// All event counters are hidden first, so only the current event's counters show and none
		// remain from an earlier round.
		easterEggCount.transform.parent.gameObject.SetActive(false);
		goldenEggCount.transform.parent.gameObject.SetActive(false);
		halloweenCandy.transform.parent.gameObject.SetActive(false);

		if (GameManager.Instance.EventPlay)
		{
			MapType currentMapType = MapGenerator.Instance.GetMapType(ClownEvents.Instance.CurrentEvent.EventName);
			// Matches on the enum's name; other map types leave every counter hidden.
			switch (currentMapType.ToString())
			{
				case "EasterEvent":
					easterEggCount.transform.parent.gameObject.SetActive(true);
					goldenEggCount.transform.parent.gameObject.SetActive(true);

					easterEggCount.text = 0.ToString();
					goldenEggCount.text = 0.ToString();
					break;

				case "HalloweenEvent":
					halloweenCandy.transform.parent.gameObject.SetActive(true);

					halloweenCandy.text = 0.ToString();
					break;
			}
		}
	}

	public void SetEasterEggCount(int count)
	{
		easterEggCount.text = count.ToString();
	}

	public void SetGoldenEggCount(int count)
	{
		goldenEggCount.text = count.ToString();
	}

	public void SetHalloweenCandyCount(int count)
	{
		halloweenCandy.text = count.ToString();
	}

	private void SetCharacterPointerPosition()
	{
		if (GameManager.Instance.playerCharacter.IsAlive)
		{
			// World position is divided by the map size and scaled by 150, e.g. position (500,
			// -250) with map size 1000 gives (75, -37.5).
			CharacterPointer.anchoredPosition = GameManager.Instance.playerCharacter.rigidbody.position / Values.Instance.MapSize * 150f;
		}
	}

	public void EndGame()
	{
		StartCoroutine(EndGameDelay());
	}

	IEnumerator EndGameDelay()
	{
		GameManager.Instance.UpdateScoreData();
		GameManager.Instance.EventPlay = false;

		// Rank 1 waits one frame; any other rank waits 2 s.
		if(ScoreManager.LastRank != 1)
		{
			yield return new WaitForSeconds(2f);		//게임 결과 지연
		}
		else
		{
			yield return new WaitForEndOfFrame();
		}

		DamageScreen.Instance.ResetDamageScreen();

		if (GameManager.Instance.screenshotTaken)
		{
			// Only runs if a screenshot was taken this round.
			CaptureScreenshot.instance.TakeScreeshotWithScoreboard(ScoreManager.LastRank, ScoreManager.LastKill, (int)ScoreManager.LastSurviveTime, null);
		}
		CameraShake.Instance.isShaking = false;

		GameManager.Instance.ShowResult();

		yield break;
	}

	public IEnumerator TakeScreenshot()
	{
		int xSizeOffset = (int)((Values.Instance.uiCanvasRect.sizeDelta.x - screenshotHolderRect.sizeDelta.x) / 2);

		// The HUD groups are faded out and the button hidden so they stay out of the capture.
		ControllerContainer.alpha = 0;
		MidGroupContainer.alpha = 0;
		topRight.GetComponent<CanvasGroup>().alpha = 0;
		topLeft.GetComponent<CanvasGroup>().alpha = 0;
		NotificationScreen.Instance.gameObject.GetComponent<CanvasGroup>().alpha = 0;
		takeScreenshot.enabled = false;
		takeScreenshot.gameObject.SetActive(false);

		yield return StartCoroutine(CaptureScreenshot.instance.TakeScreenshotCoroutine());

		ControllerContainer.alpha = 1;
		MidGroupContainer.alpha = 1;
		topRight.GetComponent<CanvasGroup>().alpha = 1;
		topLeft.GetComponent<CanvasGroup>().alpha = 1;
		NotificationScreen.Instance.gameObject.GetComponent<CanvasGroup>().alpha = 1;

		takeScreenshot.gameObject.SetActive(true);
		screenshotAnim.Play("TakeScreenshot", 0, 0);
		screenshotImage.texture = CaptureScreenshot.instance.ScreenshotTexture;

		// The button is re-enabled 1 s after the capture, so clicks during that second do nothing.
		yield return wf1s;
		takeScreenshot.enabled = true;

		yield break;
	}

	#region WebGL Buffer
	private void WebGlConfigtarions()
	{
	}
	#endregion
}
