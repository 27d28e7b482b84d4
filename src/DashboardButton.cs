/*
 * Two-state dashboard button built from a normal UIButton and an optional selected UIButton that
 * are shown in turn. The width and height setters resize both and pick a half-unit offset for odd
 * sizes, and Awake caches the starting size from the normal button. In Toggle mode a tap swaps
 * which one is shown and reports to calculatorLogic.OperatorButtonTapped, and AnimateAppear grows
 * the normal button back to the cached size.
 */
using UnityEngine;
using System.Collections;

public class DashboardButton : MonoBehaviour
{
	/// <summary>
	/// In Click mode both Tapped and ActiveTapped return without doing anything.
	/// </summary>
	public enum Mode { Click, Toggle };

	// mode
	public Mode mode { get; set; }

	// UI states
	public UIButton uiButton;
	public UIButton uiButtonSelected;
	public GameObject labelGO;

	// BattleCore
	public CalculatorLogic calculatorLogic;

	// rebind
	public DashboardRight dashboardRight;

	// PROPERTIES ////////////////////////////////////////////////////////
	
	private float _width;
	private float _height;
	private bool _tapEnabled = true;

	public float width {
		get { return _width; }
		set {
			_width = value;
			uiButton.width = _width;
			
			// Odd sizes get a 0.5 offset and even sizes get 0, so 33 gives 0.5 and 34 clears it
			// back to 0.
			if(_width % 2 == 0)
				uiButton.SetOffset(new Vector3(0f, uiButton.offset.y, 0f));
			else
				uiButton.SetOffset(new Vector3(0.5f, uiButton.offset.y, 0f));
			uiButton.UpdateCamera();
			
			if(uiButtonSelected != null){
				uiButtonSelected.width = _width;
				
				if(_width % 2 == 0)
					uiButtonSelected.SetOffset(new Vector3(0f, uiButtonSelected.offset.y, 0f));
				else
					uiButtonSelected.SetOffset(new Vector3(0.5f, uiButtonSelected.offset.y, 0f));
				uiButtonSelected.UpdateCamera();
			}
		}
	}
	
	public float height {
		get { return _height; }
		set {
			_height = value;
			uiButton.height = _height;
			
			if(_height % 2 == 0)
				uiButton.SetOffset(new Vector3(uiButton.offset.x, 0f, 0f));
			else
				uiButton.SetOffset(new Vector3(uiButton.offset.x, 0.5f, 0f));
			uiButton.UpdateCamera();
			
			if(uiButtonSelected != null){
				uiButtonSelected.height = _height;
				
				if(_height % 2 == 0)
					uiButtonSelected.SetOffset(new Vector3(uiButtonSelected.offset.x, 0f, 0f));
				else
					uiButtonSelected.SetOffset(new Vector3(uiButtonSelected.offset.x, 0.5f, 0f));
				uiButtonSelected.UpdateCamera();
			}
		}
	}

	public bool tapEnabled
	{
		get { return _tapEnabled; }
		set { _tapEnabled = value; }
	}

	public bool controlIsEnabled {
		set {
			uiButton.controlIsEnabled = value;
			uiButtonSelected.controlIsEnabled = value;
		}
	}

	// METHODS ////////////////////////////////////////////////////////////

	public void Awake(){
		// Caches the normal button's starting size so AnimateAppearLoop has a target even when the
		// setters are never called.
		_height = uiButton.height;
		_width = uiButton.width;
	}

	public void Start(){
		uiButton.soundOnClick = The.One.soundMgr.buttonSource;
		if(uiButtonSelected != null){
			uiButtonSelected.soundOnClick = The.One.soundMgr.buttonSource;
			uiButtonSelected.gameObject.SetActive(false);
		}
		uiButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Unlike Deselect, Reset also re-enables taps; Deselect instead forces the normal control
	/// state.
	/// </summary>
	public void Reset(){
		_tapEnabled = true;
		if(uiButtonSelected != null){
			uiButtonSelected.gameObject.SetActive(false);
		}
		uiButton.gameObject.SetActive(true);
	}

	public void Deselect(){
		if(uiButtonSelected != null){
			uiButtonSelected.gameObject.SetActive(false);
		}
		uiButton.gameObject.SetActive(true);
		uiButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
	}

	/// <summary>
	/// Even without a selected button, the normal one is hidden and the calculator is still
	/// notified.
	/// </summary>
	public void Tapped(){
		if(_tapEnabled && mode == Mode.Toggle){
			uiButton.gameObject.SetActive(false);
			if(uiButtonSelected != null){
				uiButtonSelected.gameObject.SetActive(true);
			}
			else{
				Debug.LogWarning("toggle button is missing a selected state button");
			}
			calculatorLogic.OperatorButtonTapped(this);
		}
	}
	
	/// <summary>
	/// The reverse of Tapped, reported through the same OperatorButtonTapped call.
	/// </summary>
	public void ActiveTapped(){
		if(_tapEnabled && mode == Mode.Toggle){
			uiButtonSelected.gameObject.SetActive(false);
			if(uiButtonSelected != null){
				uiButton.gameObject.SetActive(true);
			}
			else{
				Debug.LogWarning("toggle button is missing a selected state button");
			}
			calculatorLogic.OperatorButtonTapped(this);
		}
	}

	public void AnimateAppear(){
		StartCoroutine(AnimateAppearLoop());
	}
	
	/// <summary>
	/// Writes uiButton directly rather than through the setters, so offsets and the cached size
	/// stay as they are; the selected button is not animated.
	/// </summary>
	public IEnumerator AnimateAppearLoop(){
		// hack for numeral overlap
		labelGO.SetActive(false);
		
		uiButton.width = 1f;
		uiButton.height = 1f;
		uiButton.UpdateCamera();
		
		float animTime = .15f;
		yield return null;
		float size = 1f;
		while(size < _width){
			// Each frame adds deltaTime/animTime of the full size: a width of 60 at 60 fps grows
			// by about 6.7 a frame and fills in about 9 frames.
			size += (Time.deltaTime / animTime) * _width;
			uiButton.width = Mathf.Round(Mathf.Min(size, _width));
			uiButton.UpdateCamera();
			yield return null;
		}
		yield return null;
		
		animTime = .1f;
		size = 1f;
		while(size < _height){
			size += (Time.deltaTime / animTime) * _height;
			uiButton.height = Mathf.Round(Mathf.Min(size, _height));
			uiButton.UpdateCamera();
			yield return null;
		}
		
		labelGO.SetActive(true);
	}
}
