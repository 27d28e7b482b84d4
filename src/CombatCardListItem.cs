/*
 * Deck-editor list entry that builds its card view lazily: Update pops a pooled CombatCard when
 * the item scrolls within the horizontal thresholds and recycles it once the item leaves them,
 * while HowMany and SetRole drive the stacked empty-card sprites that show quantity. containerGO,
 * container and cardName must be set before the first Show.
 */
using UnityEngine;

public class CombatCardListItem : MonoBehaviour
{
	public GameObject containerGO { get; set; }
	public UIListItemContainer container { get; set; }
	public PackedSprite emptyCard2;
	public PackedSprite emptyCard3;
	public string cardName { get; set; }

	private int _qty;
	private CombatCard _cardShell;
	private float _leftThreshold;
	private float _rightThreshold;

	public int qty{
		get{ return _qty; }
		set{ _qty = value; }
	}

	// workaround for 2nd list item not containing a card
	public void Start(){
		// The card is kept while within 80 units beyond either screen edge; a half width of 240
		// gives thresholds of -320 and 320.
		_leftThreshold = -The.One.mainCamera.screenHalfWidthMagnified-80;
		_rightThreshold = The.One.mainCamera.screenHalfWidthMagnified+80;
	}
	
	public void Update(){
		if(_cardShell != null){
			if(gameObject.transform.position.x < _leftThreshold || gameObject.transform.position.x > _rightThreshold){
				Hide ();
			}
		}
		if(_cardShell == null){
			if(gameObject.transform.position.x > _leftThreshold){
				if(gameObject.transform.position.x < _rightThreshold){
					Show();
				}
			}
		}
	}

	// workaround for 2nd list item not containing a card
	public void CheckVisibility(){
		//assume if we're showing 2nd item its going to be the card instead of an empty button
		if(gameObject.transform.position.x > _leftThreshold){
			if(gameObject.transform.position.x < _rightThreshold){
				Show();
			}
		}
	}
	
	public void Show(){
		if(_cardShell == null){
			GameObject newCardShellGO = The.One.combatCardPool.Pop();
			_cardShell = newCardShellGO.GetComponent<CombatCard>();
			_cardShell.Configure(cardName, false, 0f, 0f);
			_cardShell.deckEditor = true;
			_cardShell.tapEnabled = true;
			newCardShellGO.transform.parent = containerGO.transform;
			newCardShellGO.transform.localPosition = Vector3.zero;
			newCardShellGO.GetComponent<FixedSpriteLayer>().UpdateZ();
			// Runs after UpdateZ, so the -1 z shift is added on top of the layer depth.
			newCardShellGO.transform.Translate(new Vector3(0f, -8, -1));
			container.AddChild(newCardShellGO.transform.FindChild("Button").gameObject);
		}
		else{
			containerGO.GetComponentInChildren<CombatCard>().GetComponent<FixedSpriteLayer>().UpdateZ();
		}
	}

	public void Hide(){
		if(_cardShell != null){
			_cardShell.deckEditor = false;
			RemoveChildrenRecursively(_cardShell.gameObject.transform);
			_cardShell.Recycle();
			_cardShell = null;
		}
	}

	/// <summary>
	/// Depth-first: every descendant is removed from the container before its parent, with the
	/// shell root removed last.
	/// </summary>
	public void RemoveChildrenRecursively(Transform transform){
		foreach (Transform child in transform){
			RemoveChildrenRecursively(child);
		}
		container.RemoveChild(transform.gameObject);
	}

	public void HowMany(int howMany){
		emptyCard2.Hide(true);
		emptyCard3.Hide(true);
		qty = howMany;
		// A count of 1 hides both stacked sprites, 2 shows one, and 3 or more shows both.
		if(howMany >= 2) emptyCard2.Hide(false);
		if(howMany >= 3) emptyCard3.Hide(false);
	}

	public void SetRole(CardRole role){
		emptyCard2.PlayAnim(role.ToString());
		emptyCard3.PlayAnim(role.ToString());
	}
}
