/*
 * Runs the options panel: volume sliders, turbo toggle, restart, quit, credits, feedback and
 * rating links, cloud sync screens and, in debug builds, developer tools. Show first calls
 * InitLayout, which places everything off its parent. ShowLoop then waits for the CSV data, loads
 * saved preferences into the widgets through Refresh, and pauses game time if a battle is running.
 * Tapping the overlay writes the widget values back through SaveChanges before Hide restores time.
 * Confirmation dialogs share popupOverlayButton and are opened after HideAllPopups clears earlier
 * ones. A separate modal wait panel shows progress or text, with an optional OK button.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class OptionsMenu : MonoBehaviour
{
	public Spinner spinner;

	public GameObject modalWaitPanelGO;
	public SpriteText modalWaitLabel;
	public UIButton modalWaitCancelButton;
	public UIButton modalWaitOkayButton;

	public GameObject NormalOptionsGO;
	public GameObject DevOptionsGO;
	public GameObject CloudOptionsGO;

	public UIStateToggleBtn TurboModeToggleBtn;
	public UISlider MusicVolumeSlider;
	public UISlider SoundFXVolumeSlider;
	public UIStateToggleBtn UnlockAllEnemiesToggleBtn;
	public UIStateToggleBtn PayAnyNumeralToggleBtn;
	public UIStateToggleBtn PacifistCommandersToggleBtn;
	public UITextField XPTextField;
	public PackedSprite TurboFlame;
	public UIButton DevOptionsButton;

	public UIButton overlayButton;
	public UIButton popupOverlayButton;
	public UIButton cloudOptionsOverlayButton;
	public UIButton modalWaitOverlayButton;

	public GameObject FillLibraryDialogGO;
	public GameObject NukeLibraryDialogGO;

	public GameObject SaveStateDialogGO;
	public SpriteText SaveStateDialogLabel;

	public GameObject quitMenuGO;
	public GameObject restartMenuGO;
	public GameObject rateMenuGO;

	public GameObject cloudLoadConfirmDialogGO;
	public GameObject cloudSaveConfirmDialogGO;

	public UIButton CreditsButton;
	public UIButton RestartButton;
	public UIButton QuitButton;
	public UIButton ViewLogButton;
	public UIButton DrawAgainButton;
	public UIButton FeedbackButtonBattle;
	public UIButton FeedbackButtonOther;
	public UIButton RateButtonBattle;
	public UIButton RateButtonOther;

	public UIButton CloudOptionsButton;

	public UIButton PopupQuitOKButton;
	public UIButton PopupQuitCancelButton;
	public UIButton PopupRateOKButton;
	public UIButton PopupRateCancelButton;
	public UIButton PopupRestartOKButton;
	public UIButton PopupRestartCancelButton;

	public UIButton PopupSaveToCloudOkayButton;
	public UIButton PopupSaveToCloudCancelButton;

	public UIButton PopupLoadFromCloudOkayButton;
	public UIButton PopupLoadFromCloudCancelButton;

	public UIButton SaveToCloudButton;
	public UIButton LoadFromCloudButton;

	public GameObject ButtonWrapperBattle;
	public GameObject ButtonWrapperOther;

	public GameObject ButtonWrapperBattleDev;
	public GameObject ButtonWrapperOtherDev;

	/// <summary>
	/// Real-time moment after which the next drag may change the music volume. realtimeSinceStartup
	/// is used so the throttle still advances while the menu holds timeScale at 0.
	/// </summary>
	private float nextMusicVolumeSliderAdjustTime = 0f;
	/// <summary>
	/// Minimum real-time gap between music volume updates during a drag.
	/// </summary>
	private float musicVolumeSliderAdjustIncrement = 0.25f;

	public void Awake()
	{
		MusicVolumeSlider.AddInputDelegate(MusicVolumeSliderInputDelegate);
		SoundFXVolumeSlider.AddInputDelegate(SoundFXVolumeSliderInputDelegate);
	}

	public void Start()
	{
		// Every overlay, menu and popup button listed here plays the sound manager's shared button
		// source when clicked.
		overlayButton.soundOnClick = The.One.soundMgr.buttonSource;
		popupOverlayButton.soundOnClick = The.One.soundMgr.buttonSource;
		cloudOptionsOverlayButton.soundOnClick = The.One.soundMgr.buttonSource;
		modalWaitOverlayButton.soundOnClick = The.One.soundMgr.buttonSource;
		CreditsButton.soundOnClick = The.One.soundMgr.buttonSource;
		RestartButton.soundOnClick = The.One.soundMgr.buttonSource;
		QuitButton.soundOnClick = The.One.soundMgr.buttonSource;
		ViewLogButton.soundOnClick = The.One.soundMgr.buttonSource;
		DrawAgainButton.soundOnClick = The.One.soundMgr.buttonSource;
		FeedbackButtonBattle.soundOnClick = The.One.soundMgr.buttonSource;
		FeedbackButtonOther.soundOnClick = The.One.soundMgr.buttonSource;
		RateButtonBattle.soundOnClick = The.One.soundMgr.buttonSource;
		RateButtonOther.soundOnClick = The.One.soundMgr.buttonSource;
		PopupQuitOKButton.soundOnClick = The.One.soundMgr.buttonSource;
		PopupQuitCancelButton.soundOnClick = The.One.soundMgr.buttonSource;
		PopupRateOKButton.soundOnClick = The.One.soundMgr.buttonSource;
		PopupRateCancelButton.soundOnClick = The.One.soundMgr.buttonSource;
		PopupRestartOKButton.soundOnClick = The.One.soundMgr.buttonSource;
		PopupRestartCancelButton.soundOnClick = The.One.soundMgr.buttonSource;
		PopupSaveToCloudOkayButton.soundOnClick = The.One.soundMgr.buttonSource;
		PopupSaveToCloudCancelButton.soundOnClick = The.One.soundMgr.buttonSource;
		PopupLoadFromCloudOkayButton.soundOnClick = The.One.soundMgr.buttonSource;
		PopupLoadFromCloudCancelButton.soundOnClick = The.One.soundMgr.buttonSource;
	}

	public void InitLayout()
	{
		// create a full-screen button...
		overlayButton.gameObject.CenterOnParent();
		popupOverlayButton.gameObject.CenterOnParent();
		modalWaitPanelGO.gameObject.CenterOnParent();
		CloudOptionsGO.gameObject.CenterOnParent();
		DevOptionsGO.CenterOnParent();
		
		// make it extend 5px beyond the left/top and bottom/right
		float width = The.One.mainCamera.screenWidthMagnified + 10f;
		float height = The.One.mainCamera.screenHeightMagnified + 10f;
		overlayButton.SetSize(width, height);
		popupOverlayButton.SetSize(width, height);
		cloudOptionsOverlayButton.SetSize(width, height);
		modalWaitOverlayButton.SetSize(width, height);

		// Developer options can be reached only in debug builds.
		if (Debug.isDebugBuild)
		{
			DevOptionsButton.gameObject.SetActive(true);
		}
		else
		{
			DevOptionsButton.gameObject.SetActive(false);
		}

		// Ends with every panel and overlay off its parent, so nothing is visible until ShowLoop
		// centres the overlay.
		HideAllPopups();
		DevOptionsGO.MoveOffParent();
		popupOverlayButton.gameObject.MoveOffParent();
		CloudOptionsGO.gameObject.MoveOffParent();
		overlayButton.gameObject.MoveOffParent();
		modalWaitPanelGO.gameObject.MoveOffParent();
	}

	/// <summary>
	/// Clears every confirmation dialog and the shared popup overlay. The save-state dialog, the
	/// cloud options page and the modal wait panel are not touched here.
	/// </summary>
	public void HideAllPopups()
	{
		cloudLoadConfirmDialogGO.MoveOffParent();
		cloudSaveConfirmDialogGO.MoveOffParent();
		restartMenuGO.MoveOffParent();
		quitMenuGO.MoveOffParent();
		rateMenuGO.MoveOffParent();
		NukeLibraryDialogGO.MoveOffParent();
		FillLibraryDialogGO.MoveOffParent();
		popupOverlayButton.gameObject.MoveOffParent();
	}

	/* -----------------------------------------------------------------------
	 * SAVE CHANGES and REFRESH
	 * ----------------------------------------------------------------------- */

	public void SaveChanges()
	{
		// Volumes go straight to PlayerPrefs. The developer toggles and XP go through the
		// persistence manager and are written by its SavePrefs.
		PlayerPrefs.SetFloat("player1_music_volume", MusicVolumeSlider.Value);
		PlayerPrefs.SetFloat("player1_fx_volume", SoundFXVolumeSlider.Value);
		PlayerPrefs.Save();
		The.One.persistenceMgr.unlockAllEnemies = (UnlockAllEnemiesToggleBtn.StateName == "Checked");
		The.One.persistenceMgr.payAnyNumeral = (PayAnyNumeralToggleBtn.StateName == "Checked");
		The.One.persistenceMgr.pacifistCommanders = (PacifistCommandersToggleBtn.StateName == "Checked");

		// If the XP field is empty or not an integer, TryParse leaves xp at 0, and the stored XP
		// is reset to 0.
		int xp = 0;
		int.TryParse(XPTextField.text, out xp);
		The.One.persistenceMgr.xp = xp;

		The.One.persistenceMgr.SavePrefs();

		// Refresh reloads the preferences just written, so the widgets show what was persisted.
		// RefreshLevelInfo then recomputes the level from the new XP.
		Refresh();

		The.One.xpMgr.RefreshLevelInfo();
	}

	public void Refresh()
	{
		// Preferences are reloaded first so every widget below reflects the saved values. Both
		// volumes default to 1 when they were never saved.
		The.One.persistenceMgr.LoadPrefs();
		MusicVolumeSlider.Value = PlayerPrefs.GetFloat("player1_music_volume", 1f);
		SoundFXVolumeSlider.Value = PlayerPrefs.GetFloat("player1_fx_volume", 1f);

		NormalOptionsGO.CenterOnParent();
		DevOptionsGO.MoveOffParent();

		// The battle buttons appear only when a battle manager exists and a team holds the turn;
		// otherwise the out-of-battle set is shown.
		if (The.One.battleMgrExists == false || The.One.battleMgr.turnMgr.currentTeam == Team.NoTeam)
		{
			ButtonWrapperBattle.MoveOffParent();
			ButtonWrapperOther.CenterOnParent();
		}
		else
		{
			ButtonWrapperBattle.CenterOnParent();
			ButtonWrapperOther.MoveOffParent();
		}

		if (The.One.persistenceMgr.isTurboMode)
		{
			TurboModeToggleBtn.SetToggleState("Checked");
			TurboFlame.gameObject.SetActive(true);
		}
		else
		{
			TurboModeToggleBtn.SetToggleState("Unchecked");
			TurboFlame.gameObject.SetActive(false);
		}

		// The developer page is centred only while its toggles and XP field are filled, then moved
		// off again, so Refresh always ends on the normal page.
		DevOptionsGO.CenterOnParent();
		if (The.One.persistenceMgr.unlockAllEnemies)
		{
			UnlockAllEnemiesToggleBtn.SetToggleState("Checked");
		}
		else
		{
			UnlockAllEnemiesToggleBtn.SetToggleState("Unchecked");
		}
		if (The.One.persistenceMgr.payAnyNumeral)
		{
			PayAnyNumeralToggleBtn.SetToggleState("Checked");
		}
		else
		{
			PayAnyNumeralToggleBtn.SetToggleState("Unchecked");
		}
		if (The.One.persistenceMgr.pacifistCommanders)
		{
			PacifistCommandersToggleBtn.SetToggleState("Checked");
		}
		else
		{
			PacifistCommandersToggleBtn.SetToggleState("Unchecked");
		}
		XPTextField.Text = The.One.xpMgr.GetStoredXP().ToString();
		DevOptionsGO.MoveOffParent();
	}

	/* -----------------------------------------------------------------------
	 * SHOW and HIDE
	 * ----------------------------------------------------------------------- */

	public void Show()
	{
		InitLayout();
		StartCoroutine(ShowLoop());
	}

	public IEnumerator ShowLoop()
	{
		// Waits until the CSV manager is ready, then one frame more, before reading preferences.
		// These yields count frames, so they keep running even at a timeScale of 0.
		while (!The.One.csvMgr.isReady)
		{
			yield return null;
		}
		yield return null;
		Refresh();

		overlayButton.gameObject.CenterOnParent();
		HideAllPopups();

		// Game time is frozen only during a live battle. Hide sets it back to 1 in every case.
		if (The.One.battleMgrExists == true && The.One.battleMgr.turnMgr.currentTeam != Team.NoTeam)
		{
			Time.timeScale = 0f;
		}
	}

	public void Hide()
	{
		HideAllPopups();
		overlayButton.gameObject.MoveOffParent();
		Time.timeScale = 1f;
	}

	public void OverlayTapped()
	{
		// Settings are committed when the overlay is dismissed, not when a widget changes. Turbo
		// mode and the live volume changes are the exceptions.
		SaveChanges();
		Hide();
	}

	/// <summary>
	/// During a drag, music volume is applied at most once every 0.25 seconds of real time. Release
	/// or tap always applies the final value.
	/// </summary>
	private void MusicVolumeSliderInputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
			if (Time.realtimeSinceStartup >= nextMusicVolumeSliderAdjustTime)
			{
				The.One.soundMgr.SetMusicVolume(MusicVolumeSlider.Value);
				nextMusicVolumeSliderAdjustTime = Time.realtimeSinceStartup + musicVolumeSliderAdjustIncrement;
			}
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE     ||
				 ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF ||
				 ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			The.One.soundMgr.SetMusicVolume(MusicVolumeSlider.Value);
		}
	}

	/// <summary>
	/// Sound effect volume is applied only when the slider is released or tapped. A button sound
	/// plays at once so the new level can be heard.
	/// </summary>
	private void SoundFXVolumeSliderInputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE ||
			ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF ||
			ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			The.One.soundMgr.SetSoundFXVolume(SoundFXVolumeSlider.Value);
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);
		}
	}

	public void TurboModeToggleTapped()
	{
		// Unlike the other settings, turbo mode is saved as soon as it is toggled, and the flame
		// graphic follows the toggle state.
		The.One.persistenceMgr.isTurboMode = (TurboModeToggleBtn.StateName == "Checked");
		The.One.persistenceMgr.SavePrefs();

		if (TurboModeToggleBtn.StateName == "Checked")
		{
			TurboFlame.gameObject.SetActive(true);
		}
		else
		{
			TurboFlame.gameObject.SetActive(false);
		}
	}

	public void DevOptionsButtonTapped()
	{
		DevOptionsGO.CenterOnParent();
		NormalOptionsGO.MoveOffParent();

		// Uses the same battle test as Refresh to choose which developer button set to show.
		if (The.One.battleMgrExists == false || The.One.battleMgr.turnMgr.currentTeam == Team.NoTeam)
		{
			ButtonWrapperBattleDev.MoveOffParent();
			ButtonWrapperOtherDev.CenterOnParent();
		}
		else
		{
			ButtonWrapperBattleDev.CenterOnParent();
			ButtonWrapperOtherDev.MoveOffParent();
		}
	}

	public void BackToNormalOptionsButtonTapped()
	{
		NormalOptionsGO.CenterOnParent();
		DevOptionsGO.MoveOffParent();
	}

	public void VictoryNowButtonTapped()
	{
		The.One.mainMenu.Hide();
		Hide();
		The.One.battleMgr.gameObject.MoveOffParent();

		// The debrief victory runs against a fixed opponent, after the menus and the battle view
		// have been moved away.
		The.One.gameMgr.opposingCommander = EnemyCommander.ShadowNerd;

		StartCoroutine(The.One.debrief.Victory());
	}

	public void FillLibraryButtonTapped()
	{
		HideAllPopups();
		popupOverlayButton.gameObject.CenterOnParent();
		FillLibraryDialogGO.CenterOnParent();
	}

	public void NukeLibraryButtonTapped()
	{
		HideAllPopups();
		popupOverlayButton.gameObject.CenterOnParent();
		NukeLibraryDialogGO.CenterOnParent();
	}

	public void BattlefieldTestButtonTapped()
	{
		StartCoroutine(BattlefieldTestLoop());
	}

	/// <summary>
	/// Clears the battle in progress as RestartLoop does, since the test board expects an empty one.
	/// </summary>
	public IEnumerator BattlefieldTestLoop()
	{
		Time.timeScale = 1f;
		yield return StartCoroutine(The.One.gameMgr.EndCombatLoop());
		Hide();
		The.One.battlefieldTests.StartCoroutine(The.One.battlefieldTests.OpenDevBattlefield());
	}

	public void FillLibraryOkTapped()
	{
		HideAllPopups();

		List<string> cardList = new List<string>();
		foreach (CsvCard csvCard in The.One.csvMgr.cards)
		{
			// Adds three copies of every card whose owner is not "N/A", plus every card whose name
			// contains "TRAVEL HATE". For example, 40 such cards give a library of 120 entries.
			if (csvCard.owner != "N/A" || csvCard.name.Contains("TRAVEL HATE"))
			{
				for (int i = 0; i < 3; i++)
				{
					cardList.Add(csvCard.name);
				}
			}
		}
		The.One.deckMgr.SaveLibrary(cardList);

		List<string> numList = new List<string>();
		foreach (CsvNumber csvNumber in The.One.csvMgr.numbers)
		{
			// Each numeral is added eight times, so 10 numerals give 80 entries.
			for (int i = 0; i < 8; i++)
			{
				numList.Add(csvNumber.number);
			}
		}
		The.One.deckMgr.SaveLibraryNumerals(numList);
	}

	public void NukeLibraryOkTapped()
	{
		HideAllPopups();

		// The starter deck fills all three deck slots and replaces the library, and the starter
		// numerals replace the numeral library.
		List<string> starterCards = The.One.csvMgr.GetDeck("STARTER DECK");
		The.One.deckMgr.SaveDeck(starterCards, "player1_deck1", 3);
		The.One.deckMgr.SaveDeck(starterCards, "player1_deck2", 3);
		The.One.deckMgr.SaveDeck(starterCards, "player1_deck3", 3);
		The.One.deckMgr.SaveLibrary(starterCards);

		List<string> starterNums = The.One.csvMgr.GetDeck("STARTER NUMERALS");
		The.One.deckMgr.SaveLibraryNumerals(starterNums);
	}

	public void PopupCancelTapped()
	{
		HideAllPopups();
	}

	public void TutorialButtonTapped()
	{
		// Time is unpaused before the battle transition starts, since ShowLoop may have frozen it.
		Time.timeScale = 1f;

		The.One.gameMgr.opposingCommander = EnemyCommander.SgtSlam;
		The.One.battleTransitionMgr.StartCoroutine(The.One.battleTransitionMgr.TransitionIntoBattle());
	}

	public void ViewCreditsButtonTapped()
	{
		The.One.mainMenu.Hide();
		Hide();
		The.One.ending.Reset();
		The.One.ending.isVictory = false;

		// Players with the persisted credits flag see the full ending; others see only the
		// credits.
		if (The.One.persistenceMgr.credits)
		{
			The.One.ending.PlayEnding();
		}
		else
		{
			The.One.ending.PlayOnlyCredits();
		}
	}

	public void RestartButtonTapped()
	{
		HideAllPopups();
		popupOverlayButton.gameObject.CenterOnParent();
		restartMenuGO.CenterOnParent();
	}

	public void RestartConfirmTapped()
	{
		HideAllPopups();

		StartCoroutine(RestartLoop());
	}

	public IEnumerator RestartLoop()
	{
		// If a saved game file "asg.txt" exists, it is deleted through ES2. Time is unpaused
		// before combat ends, and the new battle starts only after EndCombatLoop finishes.
		if (ES2.Exists("asg.txt"))
		{
			ES2.Delete("asg.txt");
		}
		Time.timeScale = 1f;
		yield return StartCoroutine(The.One.gameMgr.EndCombatLoop());
		Hide();

		StartCoroutine(The.One.battleTransitionMgr.TransitionIntoBattle());
	}

	public void QuitButtonTapped()
	{
		HideAllPopups();
		popupOverlayButton.gameObject.CenterOnParent();
		quitMenuGO.CenterOnParent();
	}

	public void QuitConfirmTapped()
	{
		StartCoroutine(QuitLoop());
	}

	public void FeedbackButtonTapped()
	{
		Hide();
		Application.OpenURL("mailto:support@studio.example?subject=Calculords%20Feedback");
	}

	public void RateButtonTapped()
	{
		Hide();

		Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
	}

	public IEnumerator QuitLoop()
	{
		// Same file deletion and unpause as RestartLoop. Unpausing also matters for the
		// WaitForSeconds below, which counts scaled time and would not finish at a timeScale of 0.
		// The main theme restarts one second after the main menu is shown.
		if (ES2.Exists("asg.txt"))
		{
			ES2.Delete("asg.txt");
		}
		Time.timeScale = 1f;

		The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeBattle);
		Hide();

		yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.EndCombatLoop());
		The.One.mainMenu.Show();
		yield return new WaitForSeconds(1f);
		The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeMain);
	}

	public void ViewLogButtonTapped()
	{
		string logPath = The.One.gameLogMgr.textFilePath;
		// A missing log file shows an empty panel. The OK button calls HideModalWait by name.
		ShowModalWait(System.IO.File.Exists(logPath) ? System.IO.File.ReadAllText(logPath) : string.Empty, false, true, "HideModalWait");
	}

	public void DrawAgainTapped()
	{
		// Combat card regeneration is switched off on the pool before the hand is redrawn, and
		// time is unpaused and the menu closed first.
		The.One.combatCardPool.allowRegenerate = false;
		Time.timeScale = 1f;
		Hide();
		StartCoroutine(The.One.battleMgr.cardHand.ReDraw());
	}

	public void SaveStateButtonTapped()
	{
		// The file name joins the month abbreviation and day with the hour, minutes and seconds,
		// following the pattern sg<MMMdd>-<H.mm.ss>.txt. The month text follows the current
		// culture.
		string fileName = string.Format("sg{0}-{1}.txt", System.DateTime.Now.ToString("MMMdd"), System.DateTime.Now.ToString("H.mm.ss"));
		The.One.persistenceMgr.SaveGameInProgress(fileName);

		// OLD: to prevent regression for now
		The.One.persistenceMgr.SaveGameInProgress();

		SaveStateDialogLabel.Text = "CURRENT GAME STATE SAVED TO FILE: " + fileName;
		popupOverlayButton.CenterOnParent();
		SaveStateDialogGO.CenterOnParent();
	}

	public void SaveStateOkayTapped()
	{
		// This dialog is outside HideAllPopups, so it and the popup overlay are removed here
		// directly.
		SaveStateDialogGO.MoveOffParent();
		popupOverlayButton.MoveOffParent();
	}

	/* -----------------------------------------------------------------------
	 * CLOUD SYNC
	 * ----------------------------------------------------------------------- */

	public void CloudSyncButtonTapped()
	{
		// The cloud page swaps with the normal page using screen-based placement instead of
		// parent-based placement.
		NormalOptionsGO.MoveOffScreen();
		CloudOptionsGO.CenterOnScreen();
	}

	public void CloudSyncCancelPressed()
	{
		NormalOptionsGO.CenterOnScreen();
		CloudOptionsGO.MoveOffScreen();
	}

	public void CloudSyncSavePressed()
	{
		HideAllPopups();
		popupOverlayButton.gameObject.CenterOnParent();
		cloudSaveConfirmDialogGO.CenterOnParent();
	}

	public void CloudSyncSaveConfirmOkayPressed()
	{
		// The spinner panel stays up while the coroutine waits. CloudSaveLoop then calls Show,
		// whose InitLayout moves the wait panel off again.
		ShowModalWait("SAVING TO CLOUD...", true);
		StartCoroutine(CloudSaveLoop());
	}

	public IEnumerator CloudSaveLoop()
	{
		yield return new WaitForSeconds(1f);
		Show();
	}

	public void CloudSyncLoadPressed()
	{
		HideAllPopups();
		popupOverlayButton.gameObject.CenterOnParent();
		cloudLoadConfirmDialogGO.CenterOnParent();
	}

	public void CloudSyncLoadConfirmOkayPressed()
	{
		ShowModalWait("LOADING FROM CLOUD...", true);
		StartCoroutine(CloudLoadLoop());
	}

	public IEnumerator CloudLoadLoop()
	{
		yield return new WaitForSeconds(1f);
		ShowModalWait("NO CLOUD DATA FOUND!", false, true, "HideModalWait");
	}

	/* -----------------------------------------------------------------------
	 * MODAL WAIT
	 * ----------------------------------------------------------------------- */
	public void ShowModalWait(string message, bool showSpinner = false, bool showOkay = false, string okayMethod = "")
	{
		// The OK button appears only when requested and given a method name, which the button
		// invokes by name; otherwise it is hidden. The spinner is likewise shown or hidden on
		// every call.
		modalWaitPanelGO.CenterOnParent();
		modalWaitLabel.Text = message;

		if(showSpinner)
		{
			spinner.gameObject.SetActive(true);
		}
		else
		{
			spinner.gameObject.SetActive(false);
		}

		if(showOkay && !okayMethod.Equals(string.Empty))
		{
			modalWaitOkayButton.gameObject.SetActive(true);
			modalWaitOkayButton.methodToInvoke = okayMethod;
		}
		else
		{
			modalWaitOkayButton.gameObject.SetActive(false);
		}
	}

	public void HideModalWait()
	{
		modalWaitPanelGO.MoveOffParent();
		// After the panel is moved away, the label is reset to a default message.
		modalWaitLabel.Text = "UNKNOWN ERROR";
	}
}
