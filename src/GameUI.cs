/*
 * Scene singleton for the UI: it records that the splash scene has loaded and notifies listeners,
 * and shows a popup by logging its texts while keeping the Yes and No callbacks.
 */
using System;
using UnityEngine;

public class GameUI : MonoBehaviour
{
	public static GameUI Instance;

	public bool LoadedSplashScene;
	public static event Action OnSplashSceneLoaded;

	private Action _onPopupYes;
	private Action _onPopupNo;

	void Awake()
	{
		Instance = this;
	}

	// Called when the splash scene has loaded.
	public void SplashSceneLoaded()
	{
		// Set before the event is raised, so handlers already see the splash scene as loaded.
		LoadedSplashScene = true;
		if(OnSplashSceneLoaded != null)
		{
			OnSplashSceneLoaded();
		}
	}

	public void ShowPopupUI(string text, string yesText, string noText, Action onYes, Action onNo)
	{
		Debug.Log("popup: " + text + " [" + yesText + "] [" + noText + "]");
		// Each new popup replaces the previous callbacks, so the buttons run only the latest ones.
		_onPopupYes = onYes;
		_onPopupNo = onNo;
	}

	public void OnPopupYes()
	{
		_onPopupYes();
	}

	public void OnPopupNo()
	{
		_onPopupNo();
	}
}
