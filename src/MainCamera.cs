/*
 * Derives an integer pixel magnification from the screen height and sizes the orthographic camera
 * so one world unit spans that many pixels; cards switch to the smaller constants when the
 * magnified screen is below 480 by 320.
 */
using UnityEngine;
using System;

public class MainCamera : MonoBehaviour {
	public const float cardWidthMax = 80;
	public const float cardHeightMax = 79;
	public const float cardWidthMin = 61;
	public const float cardHeightMin = 65;
	public const float screenHeightMin = 240;
	public const float screenWidthMin = 400;
	
	public Camera theCamera;
	
	public bool isOddWidthMagnified { get; set; }
	public bool isOddHeightMagnified { get; set; }
	
	/// <summary>
	/// Rounds half to even, so a height of 1080 gives 3 and 800 (2.5) gives 2. Heights under 160
	/// round to 0, which is forced to 1.
	/// </summary>
	public int magnification {
		get {
			int m = (int)Math.Round(Screen.height / 320.0f);
			
			if (m == 0) {
				m = 1;
			}
			
			return m;
		}
	}
	
	public int screenHeightMagnified {
		get {
			// Integer division happens before the rounding, so the rounding does nothing: 1081 / 2
			// truncates to 540.
			return Mathf.RoundToInt(Screen.height / magnification);
		}
	}
	
	public int screenWidthMagnified {
		get {
			return Mathf.RoundToInt(Screen.width / magnification);
		}
	}
	
	public int screenHalfHeightMagnified {
		get {
			return Mathf.RoundToInt(screenHeightMagnified/2);
		}
	}
	
	public int screenHalfWidthMagnified {
		get {
			return Mathf.RoundToInt(screenWidthMagnified/2);
		}
	}
	
	/// <summary>
	/// 1280x720 magnifies by 2 to 640x360 and is not squished; 800x480 magnifies by 2 to 400x240
	/// and is squished.
	/// </summary>
	public bool isSquished {
		get {
			return screenWidthMagnified < 480f || screenHeightMagnified < 320f;
		}
	}
	
	public float cardWidth {
		get {
			return isSquished ? cardWidthMin : cardWidthMax;
		}
	}
	
	public float cardHeight {
		get {
			return isSquished ? cardHeightMin : cardHeightMax;
		}
	}
	
	public void Awake () {
		// Orthographic size is half the view height, so 1080 at magnification 3 gives 180, a
		// 360-unit view matching screenHeightMagnified.
		theCamera.orthographicSize = (int)Math.Round( (float)(Screen.height / (magnification*2)), 0, MidpointRounding.ToEven);
	}
}
