/*
 * Waits for CSV data, moves the battle manager off screen, picks a random opponent, then plays the
 * debrief defeat sequence.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class LayoutTestDefeat : MonoBehaviour
{
	public IEnumerator Start()
	{
		while (!The.One.csvMgr.isReady)
			yield return null;
		Util.MoveOffScreen(The.One.battleMgr);		
		// Integer Random.Range excludes 10, giving values 2 to 9.
		The.One.gameMgr.opposingCommander = (EnemyCommander)UnityEngine.Random.Range(2, 10);
		The.One.debrief.InitLayout();
		The.One.debrief.StartCoroutine(The.One.debrief.Defeat());
	}
}
