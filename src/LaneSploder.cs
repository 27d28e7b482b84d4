/*
 * Plays explosion effects over battlefield zones in two waves, in a checkerboard pattern.
 * SplodeLoop starts one Splode coroutine per chosen zone, waits until all of them have finished,
 * then starts the second wave. isAnimating stays true from the start until the last wave is done.
 * Each Splode borrows an effect object from the bomb effect pool, tracks it in animatingBombs
 * while its animation plays, and returns it to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class LaneSploder : MonoBehaviour {
	
	/// <summary>
	/// Shared by every running Splode. SplodeLoop waits for it to become empty between and after
	/// waves.
	/// </summary>
	List<GameObject> animatingBombs = new List<GameObject>();
	
	public enum Style {
		Generic,
		Bomb
	}
	
	public Style style {get; set;}
	public bool isAnimating {get; set;}
		
	public void Awake() {
		style = Style.Generic;
		isAnimating = false;
	}
	
	public void StartSplode(LaneID laneID=LaneID.None) {
		StartCoroutine(SplodeLoop(laneID));
	}
	
	public IEnumerator SplodeLoop(LaneID laneID=LaneID.None) {
		isAnimating = true;
		
		// With no lane given, the first wave hits even-numbered zones in lanes A and C and odd
		// ones in B, and the second wave does the reverse, so neighbouring lanes alternate. For a
		// single lane, even zones go first, then odd ones.
		if (laneID == LaneID.None) {
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);
			foreach (KeyValuePair< ZoneID, Zone > kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.A]) {
				if ((int)kvp.Key % 2 == 0) {
					StartCoroutine(Splode(style, kvp.Value.transform.position));
				}
			}
			foreach (KeyValuePair< ZoneID, Zone > kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.B]) {
				if ((int)kvp.Key % 2 != 0) {
					StartCoroutine(Splode(style, kvp.Value.transform.position));
				}
			}
			foreach (KeyValuePair< ZoneID, Zone > kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.C]) {
				if ((int)kvp.Key % 2 == 0) {
					StartCoroutine(Splode(style, kvp.Value.transform.position));
				}
			}
			yield return null;
			while(animatingBombs.Count > 0) { yield return null; }
			
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);
			foreach (KeyValuePair< ZoneID, Zone > kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.A]) {
				if ((int)kvp.Key % 2 != 0) {
					StartCoroutine(Splode(style, kvp.Value.transform.position));
				}
			}
			foreach (KeyValuePair< ZoneID, Zone > kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.B]) {
				if ((int)kvp.Key % 2 == 0) {
					StartCoroutine(Splode(style, kvp.Value.transform.position));
				}
			}
			foreach (KeyValuePair< ZoneID, Zone > kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.C]) {
				if ((int)kvp.Key % 2 != 0) {
					StartCoroutine(Splode(style, kvp.Value.transform.position));
				}
			}
		} else {
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);
			foreach (KeyValuePair< ZoneID, Zone > kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID]) {
				if ((int)kvp.Key % 2 == 0) {
					StartCoroutine(Splode(style, kvp.Value.transform.position));
				}
			}
			yield return null;
			while(animatingBombs.Count > 0) { yield return null; }
			
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);
			foreach (KeyValuePair< ZoneID, Zone > kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID]) {
				if ((int)kvp.Key % 2 != 0) {
					StartCoroutine(Splode(style, kvp.Value.transform.position));
				}
			}		
		}
		while(animatingBombs.Count > 0) {yield return null;}
		isAnimating=false;
	}
	
	public IEnumerator Splode(Style style, Vector3 coords)
	{
		var bombEffectGO = The.One.bombEffectPool.Pop();
		bombEffectGO.transform.parent = The.One.battleMgr.battlefield.transform;
		bombEffectGO.transform.position = coords;
		bombEffectGO.GetComponent<FixedSpriteLayer>().UpdateZ();
		
		animatingBombs.Add(bombEffectGO);
		
		string animName = "generic";
		// Random.Range with ints excludes the upper bound, so coin is 1 to 99 and the first choice
		// wins on 50 of 99 values. For Bomb style the name starts with the current team, e.g.
		// BlueTeam gives "BlueTeam big" or "BlueTeam small".
		var coin = UnityEngine.Random.Range(1, 100);
		switch(style) {
		case Style.Bomb:
			animName = The.One.battleMgr.turnMgr.currentTeam + " " + (coin <= 50 ? "big" : "small");
			break;
		default:
			animName = (coin <= 50 ? "generic" : "poof");
			break;
		}

		var bombSprite = bombEffectGO.GetComponent<PackedSprite>();
		
		// THIS IS TO PREVENT THE LANE SPLODER FROM BREAKING
		// WHEN THE 'POOF' ANIMATION IS TRIED BUT DOESN'T EXIST
		if (bombSprite.GetAnim(animName) != null) {
			bombSprite.PlayAnim(animName);
			while (bombSprite.IsAnimating()) {yield return null;}
		} else {
			Debug.LogWarning("could not find animation named "+animName);	
		}
		
		animatingBombs.Remove(bombEffectGO);
		
		The.One.bombEffectPool.Add(bombEffectGO);
	}
}
