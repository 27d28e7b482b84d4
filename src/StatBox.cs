/*
 * Three public methods with empty bodies; calling them has no effect.
 */
using UnityEngine;

#pragma warning disable 162

public class StatBox : MonoBehaviour {
   public void InitLayout() {}
   public void ChangeToTeamColor() {}
   public void ChangeToRoleColor() {}
}
