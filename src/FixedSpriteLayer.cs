/*
 * Pins an object's world z to a depth computed from its sprite layer and sub-layer, applying it at
 * once and again on each of the next three frames.
 */
using UnityEngine;
using System.Collections;

public class FixedSpriteLayer : MonoBehaviour
{
	public SpriteLayer layer;

	private int _subLayer;

	/*** accessors *************************************************************/
	
	public int subLayer{
		get{ return _subLayer; }
		set{ _subLayer = value; }
	}

	/*** lifecycle *************************************************************/
	
	public IEnumerator Start(){
		// workaround for delayed .bytes file loading
		UpdateZ();
		yield return null;
		UpdateZ();
		yield return null;
		UpdateZ();
		yield return null;
		UpdateZ();
	}

	/*** public ****************************************************************/

	public void UpdateZ(){
		Vector3 pos = gameObject.transform.position;
		// Each layer step is 50 units and each sub-layer step 1: layer value 2 with sub-layer 3
		// gives z -103.
		float z = (-(((int)layer * 50f) + (_subLayer * 1)));
		gameObject.transform.position = new Vector3(pos.x, pos.y, z);
	}
}
