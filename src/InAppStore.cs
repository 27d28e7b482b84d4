/*
 * A MonoBehaviour that declares only an empty constructor.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppStore : MonoBehaviour {
	public InAppStore() {
	}
}
