/*
 * Fits the main orthographic camera to a whole-number scale at startup. It takes the largest
 * integer multiplier at which the current view, at a 1.5 aspect ratio, fits both screen
 * dimensions, sets orthographicSize from it and logs the values.
 */
using UnityEngine;
using System.Linq;
using System.Text;

public class DisplayManager : MonoBehaviour {
	public const float aspectRatio = 1.5f;

    public Camera mainCamera;

	public void Awake() {
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		float screenSize = mainCamera.orthographicSize;

		int[] multipliers = new int[] {
			Mathf.FloorToInt(screenHeight / screenSize),
			Mathf.FloorToInt(screenWidth / (screenSize * aspectRatio))
		};

		float netAdjustment = multipliers.Min();

		// This simplifies to screenHeight / netAdjustment. For example, 1024x768 with size 160
		// gives multipliers 4 and 4, so the size becomes 768 / 4 = 192.
		screenSize += (screenHeight - (screenSize * netAdjustment)) / netAdjustment;

		StringBuilder sb = new StringBuilder(string.Format("screenWidth: {0}\n", screenWidth));
		sb.AppendFormat("screenHeight: {0}\n", screenHeight);
		sb.AppendFormat("multiplier[0]: {0}\n", multipliers[0]);
		sb.AppendFormat("multiplier[1]: {0}\n", multipliers[1]);
		sb.AppendFormat("netAdjustment: {0}\n", netAdjustment);
		sb.AppendFormat("orthoSize: {0}\n", screenSize);

		Debug.Log(sb.ToString());

		mainCamera.orthographicSize = screenSize;
	}

}
