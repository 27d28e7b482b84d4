/*
 * Persists the player's card library, numeral library and decks in PlayerPrefs as comma-joined
 * strings, and converts them into count dictionaries. Unity runs Start as a coroutine: it waits
 * for CsvMgr to be ready, loads the library, and seeds starter decks and numerals when the stored
 * library is empty. Add methods reload from PlayerPrefs, change the list, then save through
 * FilterForQuantity, which caps copies per entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class DeckManager : MonoBehaviour {
	/// <summary>
	/// These six properties are rebuilt together by LoadLibrary and are null until it first runs.
	/// </summary>
	public List<string> libraryList { get; set; }
	public List<string> libraryNumeralList {get;set;}
	public Dictionary<string,int> libraryDict { get; set; }
	public Dictionary<Card,int> libraryCardDict { get; set; }
	public Dictionary<string,int> libraryNumeralDict { get; set; }
	public Dictionary<int,int> libraryNumeralIntDict {get;set;}
	
	public IEnumerator Start () {
		while (!The.One.csvMgr.isReady) { 
			yield return null;
		}
		LoadLibrary();
		
		// An empty stored library marks a first run, and each starter deck keeps at most three
		// copies of a card.
		if (libraryList.Count <= 0) {
			while (!The.One.csvMgr.isReady) { 
				yield return null;
			}
			
			libraryList = The.One.csvMgr.GetDeck("STARTER DECK");
			SaveDeck(libraryList, "player1_deck1", 3);
			SaveDeck(libraryList, "player1_deck2", 3);
			SaveDeck(libraryList, "player1_deck3", 3);
			SaveLibrary(libraryList);
			
			// The library numerals keep up to eight copies each, and the three numeral decks up to
			// three.
			List<string> libraryNumerals = The.One.csvMgr.GetDeck("STARTER NUMERALS");
			SaveLibraryNumerals (libraryNumerals);
			SaveDeck(libraryNumerals, "player1_deck1_numerals");
			SaveDeck(libraryNumerals, "player1_deck2_numerals");
			SaveDeck(libraryNumerals, "player1_deck3_numerals");
			
		}
	}
	
	/// <summary>
	/// Replaces each entry with its card code when GetCard finds it by name or code, and keeps
	/// unknown entries as they are.
	/// </summary>
	public List<string> ObfuscateDeck(List<string> inDeck) {
		List<string> outDeck = new List<string>();
		
		foreach(string inCard in inDeck) {
			Card card = The.One.csvMgr.GetCard(inCard);
			if (card != null) {
				outDeck.Add(card.code);
			} else {
				outDeck.Add(inCard);
			}
		}
		return outDeck;
	}
	
	/// <summary>
	/// Both add methods call this first, so edits start from the stored state rather than a stale
	/// in-memory list.
	/// </summary>
	public List<string> LoadLibrary() {
		libraryList = LoadDeck("player1_library");
		libraryNumeralList = LoadDeck("player1_library_numerals");
		libraryDict = DeckAsDict(libraryList);
		libraryCardDict = DeckAsCardDict(libraryList);
		libraryNumeralDict = DeckAsDict(libraryNumeralList);
		libraryNumeralIntDict = DeckAsIntDict(libraryNumeralList);
		
		return libraryList;
	}
	
	public Dictionary<string, int> LoadLibraryDict () {
		LoadLibrary();
		return libraryDict;
	}

	public Dictionary<Card, int> LoadLibraryCardDict () {
		LoadLibrary();
		return libraryCardDict;
	}

	public void SaveLibrary (List<string> cardNames) {
		SaveDeck(cardNames, "player1_library", 3);
	}
	
	public void SaveLibraryNumerals (List<string> cardNames) {
		SaveDeck(cardNames, "player1_library_numerals", 8);
	}
	
	public List<string> LoadDeck(string deckName) {
		List<string> loadedList = new List<string>();
		string deckStr = PlayerPrefs.GetString(deckName, string.Empty);
		// Guards the empty case, because splitting an empty string would give a one-element list
		// holding "".
		if (!deckStr.Equals(string.Empty)) {
			loadedList = new List<string>(deckStr.Split(','));
		}
		return loadedList;
	}
	
	public Dictionary<string, int> LoadDeckAsDict(string deckName) {
		return DeckAsDict(LoadDeck(deckName));
	}
	
	public Dictionary<Card, int> LoadDeckAsCardDict(string deckName) {
		return DeckAsCardDict(LoadDeck(deckName));
	}
	
	public Dictionary<int, int> LoadDeckAsIntDict(string deckName) {
		return DeckAsIntDict(LoadDeck(deckName));
	}
	
	/// <summary>
	/// Counts copies, so ["A","B","A"] gives {A:2, B:1}.
	/// </summary>
	public Dictionary<string, int> DeckAsDict(List<string> deck) {
		Dictionary<string, int> deckDict = new Dictionary<string, int>();
		
		foreach(string cardName in deck) {
			if (!deckDict.ContainsKey(cardName))
				deckDict[cardName] = 0;
			deckDict[cardName]++;
		}
		return deckDict;
	}
	
	/// <summary>
	/// Each GetCard call builds a new Card, so copies are found by matching cardName against keys
	/// already added, not by key lookup.
	/// </summary>
	public Dictionary<Card, int> DeckAsCardDict(List<string> deck) {
		Dictionary<Card, int> deckDict = new Dictionary<Card, int>();
		
		foreach(string cardName in deck) {
			Card card = The.One.csvMgr.GetCard(cardName);
			
			Card existingDupCard = deckDict.Keys.SingleOrDefault(c => c.cardName == cardName);
			
			if (existingDupCard != null) {
				deckDict[existingDupCard]++;
			} else {
				deckDict[card] = 1;
			}

		}
		return deckDict;
	}
	
	/// <summary>
	/// Non-numeric entries are counted under key 0.
	/// </summary>
	public Dictionary<int, int> DeckAsIntDict(List<string> deck) {
		Dictionary<int, int> deckDict = new Dictionary<int, int>();
		
		foreach(string numeral in deck) {
			int n = 0;
			int.TryParse(numeral, out n);
			if (deckDict.ContainsKey(n))
				deckDict[n]++;
			else 
				deckDict[n] = 1;
		}
		return deckDict;
	}
	/// <summary>
	/// Entries must not contain commas, since LoadDeck splits on them. PlayerPrefs.Save writes the
	/// change to storage immediately.
	/// </summary>
	public void SaveDeck(List<string> cardNames, string deckName, int maxFilterQty = 3) {
		
		cardNames = FilterForQuantity(cardNames, maxFilterQty);
		
		PlayerPrefs.SetString(deckName, string.Join(",", cardNames.ToArray()));
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// A fourth copy is dropped by the save filter, though it stays in libraryList until the next
	/// LoadLibrary.
	/// </summary>
	public void AddCardToLibrary(string cardName) {
		LoadLibrary();
		libraryList.Add(cardName);
		SaveLibrary(libraryList);
	}
	
	public void AddCardToNumeralLibrary(string numeral) {
		LoadLibrary();
		libraryNumeralList.Add(numeral);
		SaveLibraryNumerals(libraryNumeralList);
	}
	
	/// <summary>
	/// Walks backwards so the last maxQty occurrences survive, then reverses to restore order. With
	/// max 3, ["A","B","A","A","A"] becomes ["B","A","A","A"]. The first occurrence met is always
	/// kept, so a maxQty of 0 still keeps one copy.
	/// </summary>
	public List<string> FilterForQuantity (List<string> cardNames, int maxQty = 3) {
		List<string> outCardNames = new List<string>();
		Dictionary<string, int> cardQty = new Dictionary<string,int>();
		for (int i = cardNames.Count - 1; i >= 0; --i) {
			if (!cardQty.ContainsKey(cardNames[i])) {
				outCardNames.Add(cardNames[i]);
				cardQty[cardNames[i]] = 1;
			} else {
				if (cardQty[cardNames[i]] < maxQty) {
					outCardNames.Add(cardNames[i]);
					cardQty[cardNames[i]]++;
				}
			}
		}	
		outCardNames.Reverse();
		return outCardNames;
	}
}
