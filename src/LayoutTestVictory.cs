/*
 * Waits for CSV data, moves the battle manager off screen, picks a random opponent, then plays the
 * debrief victory sequence.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class LayoutTestVictory : MonoBehaviour
{
	public IEnumerator Start()
	{
		while (!The.One.csvMgr.isReady)
			yield return null;
		Util.MoveOffScreen(The.One.battleMgr);
		// Integer Random.Range excludes 9, giving values 2 to 8.
		The.One.gameMgr.opposingCommander = (EnemyCommander)UnityEngine.Random.Range(2, 9);
		The.One.debrief.InitLayout();
		The.One.debrief.StartCoroutine(The.One.debrief.Victory());
	}
}
