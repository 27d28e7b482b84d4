using UnityEngine;

/// <summary>
/// A MonoBehaviour with no members; attaching it adds no behaviour.
/// </summary>
public class Tube : MonoBehaviour {


}
