/*
 * Configure loads the named card and joins the game manager's yellow-card list; Recycle leaves
 * that list and returns the object to its pool.
 */
using UnityEngine;

public class CombatCardYellow : MonoBehaviour
{
	public Card card { get; set; }
	public bool isGimmick { get; set; }
	public PackedSprite cardBackSprite;

	public void Configure(string cardName){
		card = The.One.csvMgr.GetCard(cardName);
		The.One.gameMgr.allYellowCombatCards.Add(this);
	}

	public void Recycle(){
		The.One.gameMgr.allYellowCombatCards.Remove(this);
		The.One.combatCardYellowPool.Add(gameObject);
	}
}
