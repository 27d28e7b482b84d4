/*
 * Builds and animates a title screen. InitLayout clones a column of number rows from a template,
 * hides the text objects, and parks the marine and alien xDiff away from their end positions.
 * PlayAnim slides both sprites to those ends, plays a slam, shows the text and starts an endless
 * alpha pulse where FadeNumbersIn and FadeNumbersOut keep starting each other. InitLayout must run
 * first, since the fades use the button list it creates. A full-screen overlay calls
 * TitleScreenTapped, which stops every coroutine, routes to the tutorial or the main menu, and
 * unloads the title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Title : MonoBehaviour {
	/// <summary>
	/// Cloned once per number row, then deactivated so only the copies show.
	/// </summary>
	public GameObject numberButtonTemplate;
	List<BTButton> _numbersButtons;
	/// <summary>
	/// Alpha shared by both fade coroutines, kept between the dim and bright limits below.
	/// </summary>
	float _numbersAlphaValue;
	float _numbersAlphaPulsateBright = 0.3f;
	float _numbersAlphaPulsateDim = 0.1f;
	public UIButton overlayButton;
	public GameObject calculordsGO;
	public GameObject subtitleGO;
	public GameObject marineGO;
	public GameObject alienGO;
	public GameObject tapGO;
	public GameObject cardMastersOuterSpaceGO;

	/// <summary>
	/// Resting positions the slide-in ends at; InitLayout offsets the sprites from these by xDiff.
	/// </summary>
	Vector3 _marinePosEnd = new Vector3(37, -110, -20);
	Vector3 _alienPosEnd = new Vector3(-70, -110, -10);

	public void InitLayout()
	{
		The.One.mainMenu.InitLayout();
		if (The.One.mainCamera.screenWidthMagnified < 410)
			cardMastersOuterSpaceGO.SetActive(false);

		overlayButton.scriptWithMethodToInvoke = this;
		// The overlay is pointed at TitleScreenTapped by a name string, so that method's name must
		// match it.
		overlayButton.methodToInvoke = "TitleScreenTapped";
		// 20 larger than the magnified screen in each direction so it covers the whole view.
		overlayButton.width = The.One.mainCamera.screenWidthMagnified + 20;
		overlayButton.height = The.One.mainCamera.screenHeightMagnified + 20;

		_numbersAlphaValue = 0;
		_numbersButtons = new List<BTButton>();

		// Setup falling numbers
		int fallingNumberCount = Mathf.CeilToInt(The.One.mainCamera.screenHalfHeightMagnified / 23) + 1;
		for (int i = -fallingNumberCount; i <= fallingNumberCount; ++i)
		{
			GameObject buttonGO = (GameObject)Instantiate(numberButtonTemplate);
			buttonGO.transform.parent = numberButtonTemplate.transform.parent;
			buttonGO.transform.localPosition = new Vector3(0, i * 23, 0);
			// Rows start fully transparent and become visible only through FadeNumbersIn.
			buttonGO.GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, _numbersAlphaValue);
			BTButton button = buttonGO.GetComponent<BTButton>();
			button.tilingOffset = new Vector2(UnityEngine.Random.Range(-20.0f, 0.0f), 0);
			_numbersButtons.Add(button);
		}

		numberButtonTemplate.SetActive(false);

		marineGO.transform.localPosition = new Vector3(-The.One.mainCamera.screenHalfWidthMagnified - 1, marineGO.transform.localPosition.y, -20);
		alienGO.transform.localPosition = new Vector3(The.One.mainCamera.screenHalfWidthMagnified + 2, alienGO.transform.localPosition.y, -10);

		Util.CenterOnScreen(gameObject);
		// On screens at least 270 tall the title sits 16 higher; PlayAnim repeats this because it
		// recenters.
		if (The.One.mainCamera.screenHeightMagnified >= 270)
			gameObject.transform.Translate(new Vector3(0, 16, 0));

		calculordsGO.SetActive(false);
		tapGO.SetActive(false);
		subtitleGO.SetActive(false);

		marineGO.transform.localPosition = _marinePosEnd;
		alienGO.transform.localPosition = _alienPosEnd;

		// Moves the marine left and the alien right by 311 from their ends so PlayAnim can slide
		// them back in.
		marineGO.transform.Translate(new Vector3(-xDiff, 0, 0));
		alienGO.transform.Translate(new Vector3(xDiff, 0, 0));

		overlayButton.transform.position = new Vector3(0, 0, overlayButton.transform.position.z);
	}

	int xDiff = 311;
	public IEnumerator PlayAnim()
	{
		Util.CenterOnScreen(gameObject);
		if (The.One.mainCamera.screenHeightMagnified >= 270)
			gameObject.transform.Translate(new Vector3(0, 16, 0));

		float animTime = 0.5F;
		// Exits if either sprite lands exactly on its end; usually the overshoot check below ends
		// the loop instead.
		while (marineGO.transform.localPosition != _marinePosEnd && alienGO.transform.localPosition != _alienPosEnd)
		{
			// Covers 311 in 0.5 seconds; at 60 frames per second each frame moves about 10.4.
			float xDelta = Time.deltaTime / animTime * xDiff;
			marineGO.transform.Translate(new Vector3(xDelta, 0, 0));
			alienGO.transform.Translate(new Vector3(-xDelta, 0, 0));
			// Snaps both to their ends on overshoot so they never stop past the target.
			if (marineGO.transform.localPosition.x > _marinePosEnd.x || alienGO.transform.localPosition.x < _alienPosEnd.x)
			{
				marineGO.transform.localPosition = _marinePosEnd;
				alienGO.transform.localPosition = _alienPosEnd;
				break;
			}
			yield return null;
		}
		
		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DoorSlam);
		
		StartCoroutine(FadeNumbersIn());

		calculordsGO.SetActive(true);
		subtitleGO.SetActive(true);
		tapGO.SetActive(true);
	}

	public IEnumerator FadeNumbersIn()
	{
		// FadeNumbersIn raises alpha by 0.3 per second, from 0 to 0.3 in about one second.
		float animTime = 1 * 1;
		while (_numbersAlphaValue < _numbersAlphaPulsateBright)
		{
			float aDelta = Time.deltaTime / animTime * _numbersAlphaPulsateBright;
			_numbersAlphaValue += aDelta;
			for (int i = _numbersButtons.Count - 1; i >= 0; --i)
				_numbersButtons[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, _numbersAlphaValue);
			// Clamps the overshoot of the last step to exactly the bright value.
			if (_numbersAlphaValue > _numbersAlphaPulsateBright)
			{
				for (int i = _numbersButtons.Count - 1; i >= 0; --i)
					_numbersButtons[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, _numbersAlphaPulsateBright);
				break;
			}
			yield return null;

		}
		// In and out restart each other with no exit; only StopAllCoroutines ends the pulse.
		StartCoroutine(FadeNumbersOut());
	}
    public IEnumerator FadeNumbersOut()
	{
		float animTime = 1 * 1;
		while (_numbersAlphaValue > _numbersAlphaPulsateDim)
		{
			// Drops alpha from 0.3 to 0.1 at 0.2 per second, about one second.
			float aDelta = Time.deltaTime / animTime * (_numbersAlphaPulsateBright - _numbersAlphaPulsateDim);
			_numbersAlphaValue -= aDelta;
			for (int i = _numbersButtons.Count - 1; i >= 0; --i)
				_numbersButtons[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, _numbersAlphaValue);
			if (_numbersAlphaValue < _numbersAlphaPulsateDim)
			{
				for (int i = _numbersButtons.Count - 1; i >= 0; --i)
					_numbersButtons[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, _numbersAlphaPulsateDim);
				break;
			}
			yield return null;
			
		}
		StartCoroutine(FadeNumbersIn());
	}

	public void TitleScreenTapped()
	{
		// Ends the slide and the fade loop so neither keeps running once the title is unloaded
		// below.
		StopAllCoroutines();

		// The value defaults to 0 when the key is missing, so a first run goes to the tutorial.
		int tutorialComplete = PlayerPrefs.GetInt("tutorial_complete", 0);
		if (tutorialComplete == 0)
			The.One.optionsMenu.TutorialButtonTapped();
		else 
		{
			The.One.mainMenu.Show();
		}
		// The battle confirm layout is built on both paths, before the title is unloaded.
		The.One.battleConfirm.InitLayout();

		The.One.UnloadTitle();
	}
}
