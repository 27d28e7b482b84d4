/*
 * Extension helpers that position objects while always keeping z. MoveOffScreen and CenterOnScreen
 * set the world position with x at 0. MoveOffParent and CenterOnParent work on the local position
 * instead. Overloads without a distance push the object down by Screen.height.
 */
using UnityEngine;

public static class Util
{
	public static void MoveOffScreen(this MonoBehaviour monoBehaviour) {
		MoveOffScreen(monoBehaviour.gameObject, Screen.height);
	}
	
	public static void MoveOffScreen(this MonoBehaviour monoBehaviour, float distance) {
		MoveOffScreen(monoBehaviour.gameObject, distance);
	}

	public static void MoveOffScreen(this GameObject go) {
		MoveOffScreen(go, Screen.height);
	}
	
	public static void MoveOffScreen(this GameObject go, float distance) {
		go.transform.position = new Vector3(0, -distance, go.transform.position.z);
	}

	public static void MoveOffParent(this MonoBehaviour monoBehaviour) {
		MoveOffParent(monoBehaviour.gameObject, Screen.height);
	}
	
	public static void MoveOffParent(this MonoBehaviour monoBehaviour, float distance) {
		MoveOffParent(monoBehaviour.gameObject, distance);
	}

	public static void MoveOffParent(this GameObject go) {
		MoveOffParent(go, Screen.height);
	}
	
	/// <summary>
	/// Unlike MoveOffScreen, this keeps the local x and changes only y.
	/// </summary>
	public static void MoveOffParent(this GameObject go, float distance) {
		go.transform.localPosition = new Vector3(go.transform.localPosition.x, -distance, go.transform.localPosition.z);
	}
	
	public static void CenterOnScreen(this MonoBehaviour monoBehaviour) {
		CenterOnScreen(monoBehaviour.gameObject);
	}
	
	public static void CenterOnScreen(this GameObject go) {
		go.transform.position = new Vector3(0, 0, go.transform.position.z);
	}
	
	public static void CenterOnParent(this MonoBehaviour monoBehaviour) {
		CenterOnParent(monoBehaviour.gameObject);
	}
	
	public static void CenterOnParent(this GameObject go) {
		go.transform.localPosition = new Vector3(0, 0, go.transform.localPosition.z);
	}

	/// <summary>
	/// Any team other than BlueTeam maps to BlueTeam, not only YellowTeam.
	/// </summary>
	public static Team GetOtherTeam(Team team) {
		if (team == Team.BlueTeam) {
			return Team.YellowTeam;
		} else {
			return Team.BlueTeam;
		}
	}
}
