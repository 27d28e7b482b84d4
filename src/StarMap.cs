/*
 * Drives the draggable star map panel. InitLayout draws pixel lines between consecutive
 * destinations by cloning a white pixel template along each segment with Line, then hides the
 * template. Show, dragging and CenterOn keep the starfield positioned to match the panel. Taps are
 * resolved by a manual raycast that fires the tapped buttons' configured methods.
 */
using UnityEngine;
using DG.Tweening;

public class StarMap : MonoBehaviour {
	public UIInteractivePanel starMapPanel;

    public GameObject whitePixelTemplate;

    public GameObject[] destinations;
    
    public GameObject[] commanderGOs;
	
	public UIButton[] commanderBoxButtons;

    public void Awake() {
		starMapPanel.AddInputDelegate(OnInput);
    }
    
    public void InitLayout() {
        // The template's active state serves as a run-once flag: after drawing it is deactivated,
        // so later calls draw nothing. The clones are made while the template is still active, so
        // they stay visible.
        if (whitePixelTemplate.activeInHierarchy) {
            // iterate with an off-by-one (stop one short) to prevent array out of bounds check
            for (int i = 0; i < destinations.Length - 1; i++) {
                // skip path from 6 to webway
                if (i != 7 &&
                    destinations[i] != null &&
                    destinations[i + 1] != null) {
                    var start = destinations[i].transform.position;
                    var end = destinations[i + 1].transform.position;
                    
                    Line((int)start.x, (int)start.y, (int)end.x, (int)end.y);
                }
            }
            
            whitePixelTemplate.SetActive(false);
        }
    }
    
    public void Show() {
        The.One.starfield.SetPosition(starMapPanel.transform.localPosition);
    }
    
	public void OnInput(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG) {
			// On each drag event the panel position is rounded to whole units, and the starfield
			// follows it.
			Vector3 newPos = new Vector3(Mathf.Round(starMapPanel.transform.localPosition.x), Mathf.Round(starMapPanel.transform.localPosition.y), starMapPanel.transform.localPosition.z);
			starMapPanel.transform.localPosition = newPos;
			
			The.One.starfield.SetPosition(newPos);
		}
		
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			// Every collider on the tap ray whose object name contains "Button" has its UIButton's
			// methodToInvoke broadcast on scriptWithMethodToInvoke, so overlapping buttons all
			// fire.
			RaycastHit[] hits = Physics.RaycastAll(ptr.ray);
			
			for (int i = 0; i < hits.Length; i++) {
				if (hits[i].collider.gameObject.name.Contains("Button")) {
					hits[i].collider.GetComponent<UIButton>().scriptWithMethodToInvoke.BroadcastMessage(hits[i].collider.GetComponent<UIButton>().methodToInvoke);
				}
			}
		}
	}

	public void CenterOn(EnemyCommander commander) {
		// The commander enum's int value indexes commanderGOs, so the array must follow the enum's
		// order.
		Vector3 pos = commanderGOs[(int)commander].transform.localPosition;

		float dragBoundaryYMax = starMapPanel.dragBoundaryMax.y;
		float dragBoundaryYMin = starMapPanel.dragBoundaryMin.y;
		float dragBoundaryXMax = starMapPanel.dragBoundaryMax.x;
		float dragBoundaryXMin = starMapPanel.dragBoundaryMin.x;

		// Negating the commander's local position moves the panel so the commander sits at its
		// origin, with Y shifted by a further -22, and each axis is then clamped to the drag
		// bounds. For example, a commander at (100, 50) gives (-100, -72) before clamping.
		float newPosX = -pos.x;
		float newPosY = -pos.y - 22f;
		newPosX = Mathf.Min(dragBoundaryXMax, newPosX);
		newPosX = Mathf.Max(dragBoundaryXMin, newPosX);
		newPosY = Mathf.Min(dragBoundaryYMax, newPosY);
		newPosY = Mathf.Max(dragBoundaryYMin, newPosY);

		starMapPanel.transform.localPosition = new Vector3(newPosX, newPosY, pos.z);
		The.One.starfield.SetPosition(starMapPanel.transform.localPosition);
	}
	
	/// <summary>
	/// Bresenham-style line that clones one pixel per step along the longer axis, endpoints
	/// included. For example, (0,0) to (3,1) places (0,0), (1,0), (2,1) and (3,1).
	/// </summary>
	public void Line(int x, int y, int x2, int y2) {
		int w = x2 - x ;
	    int h = y2 - y ;
	    int dx1 = 0;
	    int dx2 = 0;
	    int dy1 = 0; 
	    int dy2 = 0; 
		
		if (w<0) dx1 = -1 ; else if (w>0) dx1 = 1 ;
	    if (h<0) dy1 = -1; else if (h>0) dy1 = 1;
	    if (w<0) dx2 = -1; else if (w>0) dx2 = 1;
	    
		int longest = Mathf.Abs(w);
	    int shortest = Mathf.Abs(h);
		
		// For steep or exactly diagonal lines the axes swap roles: Y becomes the axis stepped
		// every iteration, and dx2 = 0 stops X from moving on plain steps.
		if (!(longest>shortest)) {
	        longest = Mathf.Abs(h);
	        shortest = Mathf.Abs(w);
	        if (h<0) dy2 = -1; else if (h>0) dy2 = 1;
	        dx2 = 0;            
	    }
		
	    // Starting the error term at half of longest centres the diagonal steps along the line.
	    int numerator = longest >> 1 ;
	    
		for (int i=0;i<=longest;i++) {
	        var myPixel = Instantiate(whitePixelTemplate) as GameObject;
	        myPixel.transform.parent = whitePixelTemplate.transform.parent;
            myPixel.transform.localPosition = new Vector3(x,y,0);
            
	        numerator += shortest ;
	        if (!(numerator<longest)) {
	            numerator -= longest ;
	            x += dx1 ;
	            y += dy1 ;
	        } else {
	            x += dx2;
	            y += dy2;
	        }
	    }
	}
}
