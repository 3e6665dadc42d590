/*
 * Drives the app's flow from start. On the first Awake it shows the loading screen, starts the
 * DeltaDNA SDK and asks DataController to load data. It also signs in to Google Play again if the
 * settings say the player was signed in. Screens push and pop back-button callbacks on a stack;
 * each frame Escape calls the newest one, and loading a scene clears the stack. Sign-in state is
 * mirrored into the saved settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using DeltaDNA;
using GooglePlayGames;

public class FlowStateController : UnitySingleton<FlowStateController> {
	
	public const string MENU_SCENE = "Menu";
	public const string BATTLE_SCENE = "Battle";
	
	[SerializeField] private GameObject loadingScreen;
	
	// The Android back button calls the newest callback.
	private List<Action> backButtonCallbacks = new List<Action>();
	
	private bool signedIn = false;
	
	public override void Awake() {
		base.Awake();
		// base.Awake has already destroyed a duplicate copy, so the copy must not start the SDK or
		// subscribe again.
		if (Instance != this) {
			return;
		}
		
		// Application start
		LoadingScreen(true);
		if (!DDNA.Instance.HasStarted) {
			DDNA.Instance.StartSDK();
		}
		UnitySingleton<DataController>.Instance.RequestLoadData();
		
		// A player signed in to Google Play is signed in again at start.
		if (UnitySingleton<SettingsController>.Instance.Settings.googlePlaySignedIn) {
			PlayGamesPlatform.Instance.Authenticate(OnAuthenticationCallbackAndroid);
		}
		
		SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	public override void OnDestroy() {
		base.OnDestroy();
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}
	
	public override bool Update() {
		// Nothing below runs until every registered dependency is initialized.
		if (!base.Update()) {
			return false;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape) && this.backButtonCallbacks.Count > 0) {
			this.backButtonCallbacks[this.backButtonCallbacks.Count - 1]();
		}
		
		// Signed out from the options: not signed in again at the next start.
		if (this.signedIn && !PlayGamesPlatform.Instance.IsAuthenticated()) {
			SaveSignedIn(false);
		}
		
		return true;
	}
	
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		if (mode == LoadSceneMode.Single && scene.name == MENU_SCENE) {
			// under the popups that the menu's other sceneLoaded handlers may have opened
			this.backButtonCallbacks.Remove(ShowQuitInfoPanel);
			this.backButtonCallbacks.Insert(0, ShowQuitInfoPanel);
		}
	}
	
	#region Scenes
	
	public bool IsInBattleScene() {
		return SceneManager.GetActiveScene().name == BATTLE_SCENE;
	}
	
	public void LoadScene(string sceneName) {
		LoadingScreen(true);
		// The callbacks of the scene being left are dropped. A new menu scene puts the quit panel
		// back through OnSceneLoaded.
		this.backButtonCallbacks.Clear();
		SceneManager.LoadScene(sceneName);
	}
	
	public void LoadingScreen(bool show) {
		if (this.loadingScreen) {
			this.loadingScreen.SetActive(show);
		}
	}
	
	#endregion
	
	#region Back button
	
	public void RegisterBackButton(Action callback) {
		// Removing first moves an already registered callback to the top instead of listing it
		// twice.
		this.backButtonCallbacks.Remove(callback);
		this.backButtonCallbacks.Add(callback);
	}
	
	public void UnregisterBackButton(Action callback) {
		this.backButtonCallbacks.Remove(callback);
	}
	
	public void ShowQuitInfoPanel() {
		UnitySingleton<MenuUIController>.Instance.ShowQuitInfoPopup(true);
	}
	
	public void Quit() {
		UnitySingleton<DataController>.Instance.SaveData();
		Application.Quit();
	}
	
	#endregion
	
	public void OnAuthenticationCallbackAndroid(bool success) {
		Debug.Log("FlowStateController: Google Play sign-in " + (success ? "succeeded" : "failed"));
		SaveSignedIn(success);
	}
	
	private void SaveSignedIn(bool signedIn) {
		this.signedIn = signedIn;
		UnitySingleton<SettingsController>.Instance.Settings.googlePlaySignedIn = signedIn;
		UnitySingleton<SettingsController>.Instance.SaveSettings();
	}
}
