/*
 * Shows one card in the collection popup. Configure resets the item, loads the card's portrait
 * from Resources, and ticks one checkmark per owned copy, up to three. Recycle returns the object
 * to the shared pool for reuse.
 */
using UnityEngine;
using System;

public class CardCatalogListItem : MonoBehaviour {
	public GameObject checkmark1GO;
	public GameObject checkmark2GO;
	public GameObject checkmark3GO;
	
	PackedSprite _portraitSprite;
	
	Card _card;
	int _howMany;
	
	public void Configure(Card inCard, int inHowMany) {
		checkmark1GO.SetActive(false);
		checkmark2GO.SetActive(false);
		checkmark3GO.SetActive(false);
		
		_card = inCard;
		_howMany = inHowMany;
		
		// Any portrait left from an earlier Configure is destroyed, so a reused pooled item shows
		// only the new card.
		GameObject.Destroy(_portraitSprite == null ? null : _portraitSprite.gameObject);
		_portraitSprite = null;
		
		string spriteName = _card.cardName;
		
		// Tactic portraits are looked up under Tactics/, with '!' and apostrophes removed from the
		// name.
		if (_card.role == CardRole.Tactic) {
			spriteName = "Tactics/" + spriteName.Replace("!", string.Empty).Replace("'", string.Empty);
		}
		
		UnityEngine.Object portrait = Resources.Load ("Prefabs/CardPortraits/" + spriteName);
		if (portrait != null) {
			GameObject portraitGO = (GameObject)GameObject.Instantiate(portrait);
			portraitGO.transform.parent = this.transform;
			portraitGO.transform.localPosition = new Vector3(0,13,0);
			
			_portraitSprite = portraitGO.GetComponent<PackedSprite>();
		} else {
			Debug.LogWarning("portrait resource not found for " + spriteName);
		}
		
		if (_howMany >= 1) {
			checkmark1GO.SetActive(true);
		}
		
		if (_howMany >= 2) {
			checkmark2GO.SetActive(true);
		}
		
		if (_howMany >= 3) {
			checkmark3GO.SetActive(true);
		}
	}
	
	public void Recycle() {
		The.One.cardCatalogListItemPool.Add(this.gameObject);
	}
}
