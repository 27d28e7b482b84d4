/*
 * Shows the deck editor once the CSV manager reports ready.
 */
using UnityEngine;
using System.Collections;

public class LayoutTestDeckEditor : MonoBehaviour {
    public IEnumerator Start () {

        // Start runs as a coroutine, waiting one frame per check.
        while (!The.One.csvMgr.isReady) {
            yield return null;
        }
        The.One.deckEditor.Show();
    }
}
