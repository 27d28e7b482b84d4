/*
 * On scene start, sets up the ending layout, then plays it.
 */
using UnityEngine;

public class LayoutTestCredits : MonoBehaviour {
    public void Start () {
        The.One.ending.InitLayout();
        The.One.ending.PlayEnding();
    }
}
