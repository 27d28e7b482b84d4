/*
 * Routes taps on a lane's button to the deployment manager, telling the tutorial manager first
 * during tutorials, unless taps are disabled.
 */
using UnityEngine;

public class LaneButton : MonoBehaviour {
	public UIButton buttonScript;
	public LaneID laneID;
	private bool _tapEnabled = true;

	public bool tapEnabled {
		get {
			return _tapEnabled;
		}
		set {
			_tapEnabled = value;
		}
	}
	
	public void Awake() {
		// The UIButton calls Tapped by name.
		buttonScript.scriptWithMethodToInvoke = this;
		buttonScript.methodToInvoke = "Tapped";
	}
	
	public void Tapped() {
		if (_tapEnabled) {
			if (The.One.gameMgr.isTutorial) {
				The.One.battleMgr.tutorialMgr.LaneButtonTapEventHandler();
			}
			The.One.battleMgr.deploymentMgr.LaneButtonTapped(laneID);
		}
	}
}
