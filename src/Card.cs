/*
 * Holds the data for one card: display text, costs, attack and health, role, troop type and size,
 * rarity, owner, AI hand and lane priorities, and a name-to-value table of abilities. Duplicate
 * produces a copy whose ability table is separate from the original's. The ability helpers read
 * and edit that table by exact name.
 */
using System;
using System.Collections.Generic;

public class Card
{
	string _code;
	string _cardName;
	string _cardDisplayName;
	string _tacticTextSmall;
	string _tacticTextBig;
	int _cost;
	int _metaCost;
	int _attackPoints;
	int _healthPoints;
	int _maxHealthPoints;
	CardRole _role;
	Troop.Type _troopType;
	int _troopSize;
	CardRarity _rarity;
	string _owner;
	AI.HandPriority _handPriority;
	TacticTargetType _tacticTargetType;
	
	/// <summary>
	/// Lane priority maps for the AI; Duplicate hands this same list object to the copy.
	/// </summary>
	List<Dictionary<AI.LanePriority, string>> _lanePriorities = new List<Dictionary<AI.LanePriority, string>>();
	// Value might be -1 for abilities that don't have a specific value.
	Dictionary<string, int> _abilityValues = new Dictionary<string, int>();
	
	public string code {
		get { return _code; }
		set { _code = value; }
	}

	public string cardName {
		get { return _cardName; }
		set { _cardName = value; }
	}
	
	public string cardDisplayName {
		get { return _cardDisplayName; }
		set { _cardDisplayName = value; }
	}
	
	public string tacticTextSmall {
		get { return _tacticTextSmall; }
		set { _tacticTextSmall = value; }
	}
	
	public string tacticTextBig {
		get { return _tacticTextBig; }
		set { _tacticTextBig = value; }
	}
	
	public int cost {
		get { return _cost; }
		set { _cost = value; }
	}
	
	public int metaCost {
		get { return _metaCost; }
		set { _metaCost = value; }		
	}
	
	public int attackPoints {
		get { return _attackPoints; }
		set { _attackPoints = value; }
	}
	
	public int healthPoints {
		get { return _healthPoints; }
		set { _healthPoints = value; }
	}
	
	public int maxHealthPoints {
		get { return _maxHealthPoints; }
		set { _maxHealthPoints = value; }
	}
	
	public CardRole role {
		get { return _role; }
		set { _role = value; }
	}
	
	public Troop.Type troopType {
		get { return _troopType; }
		set { _troopType = value; }
	}
	
	public int troopSize {
		get { return _troopSize; }
		set { _troopSize = value; }
	}
	
	public CardRarity rarity {
		get { return _rarity; }
		set { _rarity = value; }
	}
	
	public string owner {
		get { return _owner; }
		set { _owner = value; }
	}
	
	public AI.HandPriority handPriority {
		get { return _handPriority; }
		set { _handPriority = value; }
	}
	
	public List<Dictionary<AI.LanePriority, string>> lanePriorities {
		get { return _lanePriorities; }
		set { _lanePriorities = value; }
	}
	
	public TacticTargetType tacticTargetType {
		get { return _tacticTargetType; }
		set { _tacticTargetType = value; }
	}
	
	public Dictionary<string, int> abilityValues {
		get { return _abilityValues; }
		set { _abilityValues = value; }
	}
	
	/// <summary>
	/// True only when owner exactly matches one of the five listed owner strings; null or any other
	/// text gives false.
	/// </summary>
	public bool isDlc {
		get {
			return 
			    _owner == "TRAXX DLC" ||
			    _owner == "A.JR. DLC" ||
			    _owner == "XZONE DLC" ||
			    _owner == "C.D. DLC" ||
			    _owner == "ARMOR DLC";
		}
	}
	
	/// <summary>
	/// Copies every field. Abilities go into a fresh dictionary entry by entry, so edits to the
	/// copy's abilities leave this card untouched. lanePriorities is assigned by reference, so the
	/// two cards share that list.
	/// </summary>
	public Card Duplicate() {
		Card c = new Card();
		
		c.abilityValues = new Dictionary<string, int>(); // Deep copy
		
		foreach(KeyValuePair<string, int> abilityValue in _abilityValues)
		{
			c.abilityValues[abilityValue.Key] = abilityValue.Value;
		}
		
		c.attackPoints = _attackPoints;
		c.code = _code;
		c.cardName = _cardName;
		c.cardDisplayName = _cardDisplayName;
		c.cost = _cost;
		c.healthPoints = _healthPoints;
		c.maxHealthPoints = _maxHealthPoints;
		c.metaCost = _metaCost;
		c.owner = _owner;
		c.rarity = _rarity;
		c.role = _role;
		c.tacticTargetType = _tacticTargetType;
		c.tacticTextBig = _tacticTextBig;
		c.tacticTextSmall = _tacticTextSmall;
		c.troopSize = _troopSize;
		c.troopType = _troopType;
		c.handPriority = _handPriority;
		c.lanePriorities = _lanePriorities;

		return c;
	}
	
	/// <summary>
	/// Sets or overwrites the value; with no value given it stores -1.
	/// </summary>
	public void AddAbility(string abilityName, int abilityValue = -1) {
		_abilityValues[abilityName] = abilityValue;
	}
	
	/// <summary>
	/// Adds to an existing value or creates the entry: Shield at 2 stacked with 3 becomes 5, and a
	/// valueless ability at -1 stacked with 3 becomes 2.
	/// </summary>
	public void StackAbility(string abilityName, int abilityValue) {
		if(_abilityValues.ContainsKey(abilityName))
		{
			_abilityValues[abilityName] += abilityValue;
		}
		else
		{
			_abilityValues[abilityName] = abilityValue;
		}
	}
	
	public bool HasAbility(string abilityName) {
		return _abilityValues.ContainsKey(abilityName);
	}
	// Useful for retrieving multiple non-sequentially named abilities of the same type, such as Shield (index 0) and Shield 2 (index 1).
	public string GetAbilityNameAtIndex(int index) {
		int i = 0;
		foreach (KeyValuePair<string, int> abilityValue in _abilityValues)
		{
			if(index == i) {
				return abilityValue.Key;
			}
			++i;
		}
		return String.Empty;
	}
	
	public void RemoveAbility(string abilityName) {
		// Removing a name that is not present does nothing.
		_abilityValues.Remove(abilityName);
	}
}
