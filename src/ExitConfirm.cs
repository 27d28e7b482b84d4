/*
 * A quit confirmation. Start sizes its overlay to the magnified screen and hides it, Cancel hides
 * it again, and Okay quits the application.
 */
using UnityEngine;

public class ExitConfirm : MonoBehaviour {
	public UIButton overlayButton;
	// Use this for initialization
	public void Start () {
		overlayButton.width = The.One.mainCamera.screenWidthMagnified;
		overlayButton.height = The.One.mainCamera.screenHeightMagnified;
		overlayButton.UpdateCamera();
		overlayButton.gameObject.SetActive(false);			
	}
	
	public void CancelTapped() {
		overlayButton.gameObject.SetActive(false);			
	}
	
	public void OkayTapped() {
		Application.Quit();
	}
}
