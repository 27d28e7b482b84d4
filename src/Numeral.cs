/*
 * Calculator number tile with four UIButtons, normal and calculord each in an unselected and a
 * selected form; DeactivateAllButtons hides all four, and callers then show one, chosen by
 * calculatorLogic.isCalculord or by which tap handler fired. Setting numeral updates the label,
 * runs the overload check and, after Reset, captures the first value as originalNumeral, which
 * Clear later restores and ReBake replaces. A value of -9999 marks a tile with no number. Taps go
 * to calculatorLogic.NumeralTapped.
 */
using UnityEngine;
using System.Collections;

public class Numeral : MonoBehaviour
{
	public CalculatorLogic calculatorLogic;
	public UIButton buttonNormal;
	public UIButton buttonNormalSelected;
	public UIButton buttonCalculord;
	public UIButton buttonCalculordSelected;
	public SpriteText label;
	public PackedSprite overloadSprite;

	private float _width;
	private float _height;
	private int _numeral;
	private bool _tapEnabled = true;


	// PROPERTIES ////////////////////////////////////////////////////////

	public float width {
		get { return _width; }
		set {
			_width = value;
			buttonNormal.width = _width;
			buttonNormalSelected.width = _width;
			buttonCalculord.width = _width;
			buttonCalculordSelected.width = _width;
			// Odd sizes shift all four buttons by -0.5; even sizes leave the offsets untouched, so
			// they keep any earlier shift.
			if(_width % 2 != 0){
				buttonNormal.offset = new Vector2(-0.5f, buttonNormal.offset.y);
				buttonNormalSelected.offset = new Vector2(-0.5f, buttonNormalSelected.offset.y);
				buttonCalculord.offset = new Vector2(-0.5f, buttonCalculord.offset.y);
				buttonCalculordSelected.offset = new Vector2(-0.5f, buttonCalculordSelected.offset.y);
			}
			buttonNormal.UpdateCamera();
			buttonNormalSelected.UpdateCamera();
			buttonCalculord.UpdateCamera();
			buttonCalculordSelected.UpdateCamera();
		}
	}
	public float height {
		get { return _height; }
		set { 
			_height = value;
			buttonNormal.height = _height;
			buttonNormalSelected.height = _height;
			buttonCalculord.height = _height;
			buttonCalculordSelected.height = _height;
			if(_height % 2 != 0){
				buttonNormal.offset = new Vector2(buttonNormal.offset.x, -0.5f);
				buttonNormalSelected.offset = new Vector2(buttonNormalSelected.offset.x, -0.5f);
				buttonCalculord.offset = new Vector2(buttonCalculord.offset.x, -0.5f);
				buttonCalculordSelected.offset = new Vector2(buttonCalculordSelected.offset.x, -0.5f);
			}
			buttonNormal.UpdateCamera();
			buttonNormalSelected.UpdateCamera();
			buttonCalculord.UpdateCamera();
			buttonCalculordSelected.UpdateCamera();
		}
	}

	public bool tapEnabled
	{
		get { return _tapEnabled; }
		set { _tapEnabled = value; }
	}

	/// <summary>
	/// The value Clear restores; -9999 means none has been captured yet.
	/// </summary>
	public int originalNumeral { get; set; }

	public int numeral {
		get { return _numeral; }
		set { 
			_numeral = value;
			// Reset sets both to -9999, so after numeral = 7 the original is 7 and later
			// assignments leave it alone.
			if(originalNumeral == -9999){
				originalNumeral = value;
			}
			label.Text = value.ToString();

			// overload check, -9999 hack for decks that don't have numerals
			if(_numeral > 199 || (_numeral < -199 && _numeral != -9999)){
				_tapEnabled = false;
				overloadSprite.gameObject.SetActive(true);
				label.gameObject.SetActive(false);
				The.One.battleMgr.calcLogic.Overload();
			}
			else{
				// Any in-range value, -9999 included, re-enables taps and shows the label, undoing
				// an earlier overload.
				_tapEnabled = true;
				overloadSprite.gameObject.SetActive(false);
				label.gameObject.SetActive(true);
			}

			// adjust position so that the label is centered within the button
			label.transform.localPosition = new Vector3(-Mathf.Ceil(label.TotalWidth / 2f), -Mathf.Ceil(label.BaseHeight / 2f), -10f);
			// Runs after the move because the -10 local z just written would otherwise replace the
			// layer depth.
			label.GetComponent<FixedSpriteLayer>().UpdateZ();
		}
	}


	// METHODS ////////////////////////////////////////////////////////////

	public void Start(){
		buttonNormal.soundOnClick = The.One.soundMgr.buttonSource;
		buttonNormalSelected.soundOnClick = The.One.soundMgr.buttonSource;
		buttonCalculord.soundOnClick = The.One.soundMgr.buttonSource;
		buttonCalculordSelected.soundOnClick = The.One.soundMgr.buttonSource;
	}

	/// <summary>
	/// Assigning -9999 turns the label on in the setter, so it is switched off again below; the
	/// object stays hidden until Clear finds a real original.
	/// </summary>
	public void Reset(){
		originalNumeral = -9999;
		numeral = -9999;

		overloadSprite.gameObject.SetActive(false);
		label.gameObject.SetActive(false);

		buttonNormal.gameObject.SetActive(false);
		buttonNormalSelected.gameObject.SetActive(false);
		buttonCalculord.gameObject.SetActive(false);
		buttonCalculordSelected.gameObject.SetActive(false);

		this.gameObject.SetActive(false);
	}

	public void Deselect(){
		DeactivateAllButtons();
		// activate proper unselected button type
		UIButton unselectedButton = calculatorLogic.isCalculord ? buttonCalculord : buttonNormal;
		unselectedButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Reassigning the original reruns the overload check, so an out-of-range original overloads
	/// again.
	/// </summary>
	public void Clear(){
		numeral = originalNumeral;
		
		if(originalNumeral != -9999){ // don't re-show deck numerals with -9999 originalNumeral
			this.gameObject.SetActive(true);
		}
		Deselect();
	}

	/// <summary>
	/// Makes the current value the one Clear returns to.
	/// </summary>
	public void ReBake(){
		originalNumeral = numeral;
	}

	/// <summary>
	/// Each of the four tap handlers notifies the calculator first and then shows the opposite
	/// state of the same button type; for example, tapping the normal button shows normal-selected.
	/// </summary>
	public void NormalTapped(){
		if(_tapEnabled){
			calculatorLogic.NumeralTapped(this);
			DeactivateAllButtons();
			buttonNormalSelected.gameObject.SetActive(true);
		}
	}

	public void NormalActiveTapped(){
		if(_tapEnabled){
			calculatorLogic.NumeralTapped(this);
			DeactivateAllButtons();
			buttonNormal.gameObject.SetActive(true);
		}
	}

	public void CalculordTapped(){
		if(_tapEnabled){
			calculatorLogic.NumeralTapped(this);
			DeactivateAllButtons();
			buttonCalculordSelected.gameObject.SetActive(true);
		}
	}

	public void CalculordActiveTapped(){
		if(_tapEnabled){
			calculatorLogic.NumeralTapped(this);
			DeactivateAllButtons();
			buttonCalculord.gameObject.SetActive(true);
		}
	}

	private void DeactivateAllButtons(){
		buttonNormal.gameObject.SetActive(false);
		buttonNormalSelected.gameObject.SetActive(false);
		buttonCalculord.gameObject.SetActive(false);
		buttonCalculordSelected.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets full size on the two unselected buttons only and bypasses the setters, so offsets are
	/// not changed.
	/// </summary>
	public void AppearInstantly(){
		// show numerals immediately
		buttonNormal.width = _width;
		buttonNormal.height = _height;
		buttonNormal.UpdateCamera();
		buttonCalculord.width = _width;
		buttonCalculord.height = _height;
		buttonCalculord.UpdateCamera();
		DeactivateAllButtons();
		// activate proper unselected button type
		UIButton unselectedButton = calculatorLogic.isCalculord ? buttonCalculord : buttonNormal;
		unselectedButton.gameObject.SetActive(true);
		label.gameObject.SetActive(true);
	}

	public void AnimateAppear(){
		StartCoroutine(AnimateAppearLoop());
	}
	
	/// <summary>
	/// Grows the normal and calculord buttons together, so whichever is shown animates; each frame
	/// adds deltaTime/animTime of the target, so a height of 31 at 0.02 s per frame grows 6.2 a
	/// frame and fills in 5 frames.
	/// </summary>
	public IEnumerator AnimateAppearLoop(){
		// hack for numeral overlap
		label.gameObject.SetActive(false);
		
		buttonNormal.width = 1f;
		buttonNormal.height = 1f;
		buttonNormal.UpdateCamera();
		buttonCalculord.width = 1f;
		buttonCalculord.height = 1f;
		buttonCalculord.UpdateCamera();
		DeactivateAllButtons();
		// activate proper unselected button type
		UIButton buttonToActivate = calculatorLogic.isCalculord ? buttonCalculord : buttonNormal;
		buttonToActivate.gameObject.SetActive(true);
		
		float animTime = .15f;
		yield return null;
		float size = 1f;
		while(size < _width){
			size += (Time.deltaTime / animTime) * _width;
			buttonNormal.width = Mathf.Round(Mathf.Min(size, _width));
			buttonNormal.UpdateCamera();
			buttonCalculord.width = Mathf.Round(Mathf.Min(size, _width));
			buttonCalculord.UpdateCamera();
			yield return null;
		}
		yield return null;
		
		animTime = .1f;
		size = 1f;
		while(size < _height){
			size += (Time.deltaTime / animTime) * _height;
			buttonNormal.height = Mathf.Round(Mathf.Min(size, _height));
			buttonNormal.UpdateCamera();
			buttonCalculord.height = Mathf.Round(Mathf.Min(size, _height));
			buttonCalculord.UpdateCamera();
			yield return null;
		}

		label.gameObject.SetActive(true);
	}
}
