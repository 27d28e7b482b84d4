/*
 * Fills a combat card's ability panel with a role background, heading plus description text, and
 * an icon animation named after the ability; RedrawTactic shows text only.
 */
using UnityEngine;

public class CombatCardAbility : MonoBehaviour
{
	public UIButton button;
	public PackedSprite backgroundSprite;
	public PackedSprite abilityIcon;
	public SpriteText abilityText;
	
	public void RedrawTactic(string description){
		backgroundSprite.PlayAnim("Tactic");
		abilityText.Text = description;
		abilityIcon.Hide(true);
	}
	
	public void Redraw(CardRole cardRole, string abilityName, int abilityValue = -1){
		backgroundSprite.PlayAnim(cardRole.ToString());
		
		Ability ability = The.One.csvMgr.GetAbility(abilityName);
		// An unknown name logs an error and returns with the background already changed.
		if(ability == null){
			Debug.LogErrorFormat("ability not found: {0}", abilityName);
			return;
		}
		string description = ability.description;
		if(description != null && description != string.Empty && description.Contains("{0}")){
			description = string.Format(description, abilityValue);
		}
		// These three put their value in the heading and the icon name: abilityName "ARMOR" with
		// value 2 and description "Blocks {0}" shows the heading "ARMOR 2:" over "Blocks 2" and
		// plays icon "ARMOR 2".
		if(ability.name == "ARMOR" || ability.name == "SQUAD" || ability.name == "TACTICIAN"){
			description = ability.name.ToUpper() + " " + abilityValue.ToString() + ":\n" + description;
			abilityName = abilityName + " " + abilityValue;
		}
		else{
			description = ability.name.ToUpper() + ":\n" + description;
		}
		abilityText.Text = description;
		
		abilityIcon.Hide(false);
		if(abilityIcon.GetAnim(abilityName) != null)
			abilityIcon.PlayAnim(abilityName);
		else
			Debug.LogWarning("missing anim for " + abilityName);
	}
}
