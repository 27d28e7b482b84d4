/*
 * Plays a one-shot run of a sprite along a lane. StartRun shows the sprite, faces it according to
 * the current turn's team and puts it at the start point. RunLoop then tweens it along X to the
 * end point with DOTween and hides it. isAnimating stays true from StartRun until the tween stops
 * playing, so callers can poll it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class LaneRunner : MonoBehaviour {

    public GameObject spriteGO;

	public bool isAnimating { get; set; }
	
    public float animLength;
	
	private float _distance;
	private float _endX;

    public float AdjustedAnimLength {
        // Turbo mode makes the run four times faster; for example, 1 second becomes 0.25 seconds.
        get { return The.One.persistenceMgr.isTurboMode ? animLength / 4f : animLength; }
    }

    public void Awake() {
		isAnimating = false;
        spriteGO.SetActive(false);
    }

    public void StartRun(Vector3 inStartPos, Vector3 inEndPos, float yOffset = 0) {
        isAnimating = true;
		spriteGO.SetActive(true);
		
		_endX = inEndPos.x;
		
		// Blue runs at normal scale and Yellow is mirrored on X. Any other team keeps the previous
		// scale and logs a warning.
		if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
            spriteGO.transform.localScale = new Vector3(1, 1, 1);
		}
		else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam) { 
			spriteGO.transform.localScale = new Vector3(-1, 1, 1);
		}
		else {
			Debug.LogWarning("current team is not blue or yellow");	
		}
		
		spriteGO.transform.position = new Vector3(inStartPos.x, inStartPos.y + yOffset, spriteGO.transform.position.z);
		
        StartCoroutine(RunLoop());
    }

    public IEnumerator RunLoop() {		
        // Only X is tweened, linearly and snapped to whole units, so the Y set in StartRun,
        // including yOffset, stays put.
        Tweener t = spriteGO.transform.DOMoveX(_endX, AdjustedAnimLength, true).SetEase(Ease.Linear);
		
		while (t.IsPlaying())
			yield return null;
		
        spriteGO.SetActive(false);
		isAnimating = false;
    }
}
