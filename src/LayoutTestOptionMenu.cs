using UnityEngine;

public class LayoutTestOptionMenu : MonoBehaviour {

	// Use this for initialization
	public void Start () {
		// Opens the options menu alone to check its layout.
		The.One.optionsMenu.Show();
	}
}
