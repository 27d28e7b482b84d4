/*
 * Keeps reusable prefab instances as children of this object. Pop hands out a detached child, or a
 * new instance when none is left, and Add parents an object back. While allowRegenerate is set,
 * Update adds one instance per frame until poolSize is reached and then clears the flag.
 */
using UnityEngine;

public class Pooler : MonoBehaviour {
	
	/// <summary> The number of instances in the container </summary>
	public int poolSize;
	/// <summary> The resource path to the prefab, including filename but excluding "Prefabs/" and ".prefab" </summary>
	public string prefabPath = string.Empty;
	public bool allowRegenerate {get;set;}
	
	public void Awake() {
		allowRegenerate = false;
	}
	
	public void Update() {
		if (allowRegenerate) {
			if (!IsFull())
				Add((GameObject)Instantiate(Resources.Load("Prefabs/" + prefabPath)));
			else
				allowRegenerate = false;
		}
	}
	
	public bool IsEmpty() {
		return transform.childCount <= 0;
	}
	
	public bool IsFull() {
		return gameObject.transform.childCount >= poolSize;
	}
	
	public void Add(GameObject go) {
		if (go != null && go.transform != null) {
			go.transform.parent = gameObject.transform;
			go.transform.localPosition = Vector3.zero;
		}
	}
	
	public GameObject Pop() {
		if (IsEmpty())
			return (GameObject)Instantiate(Resources.Load("Prefabs/" + prefabPath));
		else
			return New();
	}
	
	public GameObject New() {
		// Throws when there are no children; Pop checks IsEmpty first.
		GameObject go = transform.GetChild(0).gameObject;
		go.transform.parent = null;
		
		return go;
	}

	public void Clear() {
		while (transform.childCount > 0) {
			GameObject go = transform.GetChild(0).gameObject;
			// Detaching first lowers childCount at once, since Destroy is deferred to the end of
			// the frame.
			go.transform.parent = null;
			Destroy(go);
		}
	}
}
