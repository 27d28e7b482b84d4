/*
 * Sets a fixed opponent, waits one second, closes the versus doors and waits for that to finish,
 * then reopens them three seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LayoutTestVS : MonoBehaviour
{
    // Use this for initialization
    public IEnumerator Start()
    {
        The.One.gameMgr.opposingCommander = EnemyCommander.Uracillon;
        yield return new WaitForSeconds(1);
        yield return The.One.vs.StartCoroutine(The.One.vs.CloseDoors());
        yield return new WaitForSeconds(3);
        The.One.vs.StartCoroutine(The.One.vs.OpenDoors());
    }
}
