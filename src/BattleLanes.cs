/*
 * Builds and lays out three stacked lanes of zone buttons for the battlefield. Awake indexes the
 * inspector zone lists into zoneDict by lane and zone ID, which zones later read to find
 * neighbors. InitLayout scales reference sizes to the screen, stacks the lanes, moves the
 * battlefield, lays out each lane's zones and then places the lane and cancel buttons on them.
 * Reset clears every zone in the three lanes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleLanes : MonoBehaviour {
	public GameObject laneAGO;
	public GameObject laneBGO;
	public GameObject laneCGO;
	public List<Zone> zonesLaneA;
	public List<Zone> zonesLaneB;
	public List<Zone> zonesLaneC;
	public PackedSprite selectLaneSprite;
	public UIButton cancelButton;
	
	public LaneButton laneButtonA;
	public LaneButton laneButtonB;
	public LaneButton laneButtonC;
	
	public PackedSprite dashboardRightSprite;
	public PackedSprite dashboardBottomSprite;
	/// <summary>
	/// Lane to zone ID to zone; it is filled in Awake and read by Zone.DetectNeighbors, so it is
	/// empty before this component awakens.
	/// </summary>
	public Dictionary<LaneID, Dictionary<ZoneID, Zone>> zoneDict {get;set;}
	public float zoneButtonWidth {get;set;}
	public float zoneSpacing {get;set;}
	
	public void Awake() {
		zoneDict = new Dictionary<LaneID, Dictionary<ZoneID, Zone>>();
		zoneDict[LaneID.A] = new Dictionary<ZoneID, Zone>();
		zoneDict[LaneID.B] = new Dictionary<ZoneID, Zone>();
		zoneDict[LaneID.C] = new Dictionary<ZoneID, Zone>();
		
		// Each list is indexed by the zone ID's integer value, so every list needs an entry at
		// each index from BlueBase through YellowBase or this throws.
		for (int i = (int)ZoneID.BlueBase; i <= (int)ZoneID.YellowBase; ++i) {
			zoneDict[LaneID.A][(ZoneID)i] = zonesLaneA[i];
			zoneDict[LaneID.B][(ZoneID)i] = zonesLaneB[i];
			zoneDict[LaneID.C][(ZoneID)i] = zonesLaneC[i];
		}
	}
	
	public void InitLayout() {
		float leftPadding = 1;
		float laneSpacing = 24;
		zoneSpacing = 1;
		float zoneAreaPadding = 10;
		float battlefieldHeightPixels = 106;
		float zoneAreaBottomPadding = 8;
		float zoneHeight = 13;
		float maxZoneHeight = 19;
		// The sizes above are in a 106-pixel reference height and are scaled by the real zone
		// area, which is the screen height minus the bottom dashboard and its border. Example: a
		// 212-unit area gives bottom padding 16, lane spacing 48 and zone height min(19, 26) = 19.
		float zoneAreaHeight = The.One.mainCamera.screenHeightMagnified - The.One.battleMgr.dashBottom.packedSprite.height - The.One.battleMgr.dashBottom.borderSprite.height;
		zoneAreaBottomPadding = Mathf.Round(zoneAreaHeight * (zoneAreaBottomPadding / battlefieldHeightPixels));
		zoneHeight = Mathf.Min(maxZoneHeight, Mathf.Round(zoneAreaHeight * (zoneHeight / battlefieldHeightPixels)));
		
		laneSpacing = Mathf.Round(zoneAreaHeight * (laneSpacing / battlefieldHeightPixels));
		laneAGO.transform.localPosition = new Vector3(0, laneSpacing * 2, 0);
		laneBGO.transform.localPosition = new Vector3(0, laneSpacing, 0);
		laneCGO.transform.localPosition = new Vector3(0, 0, 0);
		
		// Splits the width left of the right dashboard, less padding, among 19 buttons with 18
		// gaps. Example: width 480 and a 60-wide dashboard give floor((480 - 60 - 1 - 20 - 18) /
		// 19) = floor(381 / 19) = 20.
		zoneButtonWidth = Mathf.Floor((The.One.mainCamera.screenWidthMagnified - dashboardRightSprite.width - leftPadding - zoneAreaPadding * 2 - zoneSpacing * 18) / 19);
		if (Screen.width == 1024)
			zoneButtonWidth = 21;
		if (Screen.width == 1136)
			zoneButtonWidth = 23;
		
		// Position Battlefield in the foreground
		transform.localPosition = new Vector3( 
			(The.One.mainCamera.screenHalfWidthMagnified - Mathf.Round((The.One.mainCamera.screenWidthMagnified - dashboardRightSprite.width + leftPadding) / 2)) * -1,
			dashboardBottomSprite.height + leftPadding - The.One.mainCamera.screenHalfHeightMagnified + zoneAreaBottomPadding, -10);
		
		// Lanes are laid out after the battlefield has moved, and the buttons below read zone
		// world positions, so this order matters.
		LayoutLane(LaneID.A, zonesLaneA, zoneHeight, zoneButtonWidth, zoneSpacing);
		LayoutLane(LaneID.B, zonesLaneB, zoneHeight, zoneButtonWidth, zoneSpacing);
		LayoutLane(LaneID.C, zonesLaneC, zoneHeight, zoneButtonWidth, zoneSpacing);
		
		// Each lane button goes on the zone at list index 1, keeping its own z; the cancel button
		// goes one lane spacing above lane A's.
		laneButtonA.transform.position = new Vector3(zonesLaneA[1].transform.position.x, zonesLaneA[1].transform.position.y, laneButtonA.transform.position.z);
		laneButtonB.transform.position = new Vector3(zonesLaneB[1].transform.position.x, zonesLaneB[1].transform.position.y, laneButtonB.transform.position.z);
		laneButtonC.transform.position = new Vector3(zonesLaneC[1].transform.position.x, zonesLaneC[1].transform.position.y, laneButtonC.transform.position.z);
		cancelButton.transform.position = new Vector3(laneButtonA.transform.position.x, laneButtonA.transform.position.y + laneSpacing, cancelButton.transform.position.z);
	}

	protected void LayoutLane(LaneID laneID, List<Zone> zones, float height, float width, float spacing) {
		for (int i = (int)ZoneID.BlueBase; i <= (int)ZoneID.YellowBase; ++i) {
			Zone zone = zones[i];
			// The zone at index 10 sits at x = 0; with width 20 and spacing 1, index 9 sits at -21
			// and index 11 at 21.
			zone.transform.localPosition = new Vector3((i - 10) * (width + spacing), 0, 0);
			zone.LaneID = laneID;
			zone.ZoneID = (ZoneID)i;
			
			BTButton zoneButton = zone.GetComponent<BTButton>();
			if (zoneButton != null) {
				zoneButton.width = width;
				// An odd size gets a half-unit offset on that axis; the height step keeps any x
				// offset the width step left.
				if (width % 2 != 0)
					zoneButton.offset = new Vector3(0.5f, 0, 0);
				
				zoneButton.height = height;
				if (height % 2 != 0)
					zoneButton.offset = new Vector3(zoneButton.offset.x, 0.5f, 0);
				
				zoneButton.UpdateCamera();
			}
		}
	}
	
	public IEnumerator AnimateLanesAppearing() {
		yield return null;
	}
	
	public void Reset() {
		ResetZones(zonesLaneA);
		ResetZones(zonesLaneB);
		ResetZones(zonesLaneC);
	}
	
	public void ResetZones(List<Zone> zones) {
		for (int i = zones.Count - 1; i >= 0; --i)
			if (zones[i] != null)
				zones[i].Reset();
	}
}
