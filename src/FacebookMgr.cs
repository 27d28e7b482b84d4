/*
 * A MonoBehaviour whose only member, Start, does nothing.
 */
using UnityEngine;

public class FacebookMgr : MonoBehaviour {	
	public void Start() {
	}
}
