/*
 * Waits for AI spawning to finish, then opens the game screen and starts the game.
 */
using UnityEngine;

public class LoadingScreen : UIScreen
{
	protected override void ShowScreen()
	{

	}

	/// <summary>
	/// Subscribing here and unsubscribing on disable keeps GameReady from firing while hidden.
	/// </summary>
	void OnEnable()
	{
		AIManager.Instance.SpawnCompleted += GameReady;
	}

	void OnDisable()
	{
		AIManager.Instance.SpawnCompleted -= GameReady;
	}

	void GameReady()
	{
		UIScreenController.Instance.OpenGameScreen();
		GameManager.Instance.LastProcess4Start();
		GameManager.Instance.FireOnGameStart();
	}
}
