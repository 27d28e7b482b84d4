/*
 * Keeps one team's hand of combat cards in six fixed slot objects, built as children of this
 * object in Awake, and every other method reads or changes the hand by looking at which slot
 * objects currently have a card child. Cards come in from the team's draw pile, from the combat
 * card pool (restored or trap cards) or by name, and leave by being reparented to the team's
 * discard pile or recycled. The dealing coroutines poll cardHolograms until it is empty before
 * they finish. Turn flow runs Deal at turn start, and the trap and penalty coroutines discard or
 * insert cards in between. SaveState and RestoreState store the hand as slot index to card code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardHand : MonoBehaviour
{
    /// <summary>
    /// Picks both the draw pile used by DealCard and the discard pile that Discard sends cards to.
    /// </summary>
    public Team team;
    /// <summary>
    /// Set to 0 at the end of Deal and saved and restored with the hand; it is separate from the
    /// medalMgr counter that the penalty coroutines increase.
    /// </summary>
    private int _cardsUsedThisTurn;

    /// <summary>
    /// One entry per slot from TopLeft to BottomRight, filled in Awake; every lookup here assumes
    /// Awake has already run.
    /// </summary>
    private Dictionary<CardSlot, GameObject> _cardSlotGOs = new Dictionary<CardSlot, GameObject>();

    
    public int cardsUsedThisTurn
    {
        get { return _cardsUsedThisTurn; }
        set { _cardsUsedThisTurn = value; }
    }

    /// <summary>
    /// Length is not a slot: its value, 6, is used as the slot count in loops and as a "no slot
    /// found" marker in InsertTrapCard.
    /// </summary>
    public enum CardSlot
    {
        TopLeft,
        TopCenter,
        TopRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        Length
    }

    /// <summary>
    /// Within this class the list is only created and polled; the coroutines wait for its Count to
    /// reach 0 before they return.
    /// </summary>
    public List<PackedSprite> cardHolograms
    {
        get;
        set;
    }

    public void Awake()
    {
        // Builds the slots in two rows of three. Slots 0 to 2 sit at y = cardHeight * 2 and slots
        // 3 to 5 at y = cardHeight. In both rows x steps by cardWidth + 1. For example, with a
        // cardWidth of 10, the x positions are 0, 11 and 22.
        for(int i = 0; i <= (int)CardSlot.BottomRight; i++)
        {
            CardSlot cardSlot = (CardSlot)i;
            _cardSlotGOs.Add(cardSlot, new GameObject("Card Slot " + cardSlot.ToString()));
            _cardSlotGOs[cardSlot].transform.parent = transform;

            if(i <= (int)CardSlot.TopRight)
            {
                _cardSlotGOs[cardSlot].transform.localPosition = new Vector3(i * (The.One.mainCamera.cardWidth + 1.0f), The.One.mainCamera.cardHeight * 2, 0);
            }
            else
            {
                // Subtracting BottomLeft (3) restarts the column count, so BottomLeft lines up
                // under TopLeft at x = 0.
                _cardSlotGOs[cardSlot].transform.localPosition = new Vector3((i - (int)CardSlot.BottomLeft) * (The.One.mainCamera.cardWidth + 1.0f), The.One.mainCamera.cardHeight, 0);
            }
        }

        cardHolograms = new List<PackedSprite>();
    }

    /// <summary>
    /// Recycles the card in each slot but leaves _cardsUsedThisTurn untouched.
    /// </summary>
    public void Reset()
    {
        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                if(combatCard != null)
                {
                    combatCard.Recycle();
                }
            }
        }
    }

    /// <summary>
    /// Writes the hand as a map from slot index to card code for all six slots; an empty slot is
    /// stored as an empty string, so RestoreState finds every key.
    /// </summary>
    public void SaveState(ES2Writer writer)
    {
        writer.Write<int>(_cardsUsedThisTurn, "ch-cutt");

        Dictionary<int, string> cardCodeMap = new Dictionary<int, string>();

        for(int i = 0; i < (int)CardSlot.Length; i++)
        {
            if(_cardSlotGOs[(CardSlot)i].transform.childCount > 0)
            {
                // Takes the first CombatCard under the slot, so each filled slot must hold one.
                cardCodeMap[i] = _cardSlotGOs[(CardSlot)i].GetComponentInChildren<CombatCard>().card.code;
            }
            else
            {
                cardCodeMap[i] = string.Empty;
            }
        }
     
        writer.Write<int, string>(cardCodeMap, "ch-cnms");
    }

    /// <summary>
    /// Rebuilds each slot whose saved code is non-empty by configuring a pooled card with that code
    /// and dealing it there without animation. A missing index only logs a warning. The cards are
    /// placed on top of whatever the slots already hold.
    /// </summary>
    public void RestoreState(ES2Reader reader)
    {
        _cardsUsedThisTurn = reader.Read<int>("ch-cutt");

        Dictionary<int, string> cardCodeMap = reader.ReadDictionary<int, string>("ch-cnms");
        
        for(int i = 0; i < (int)CardSlot.Length; i++)
        {
            if(cardCodeMap.ContainsKey(i))
            {
                if(cardCodeMap[i] != null && !cardCodeMap[i].Equals(string.Empty))
                {
                    GameObject combatCardGO = The.One.combatCardPool.Pop();
                    CombatCard combatCard = combatCardGO.GetComponent<CombatCard>();
                    combatCard.Configure(cardCodeMap[i], false, 0.0f, 0.0f);
                    combatCardGO.name = cardCodeMap[i];
                    combatCard.tapEnabled = false;
                    combatCard.doubleTapEnabled = false;

                    DealCard(combatCardGO, (CardSlot)i, false);
                }
            }
            else
            {
                Debug.LogWarning("invalid ch state: missing key: " + i);
            }
        }

        // DealCard leaves every card it places untappable, so taps are switched back on only after
        // all slots are filled.
        EnableAllCards();
    }

    /// <summary>
    /// Fills empty slots in index order, from 0 up to maxCardsInHand - 1, so slots past that limit
    /// stay empty. maxCardsInHand must not exceed the six slots, because each index is cast to a
    /// slot key. Outside turbo mode it waits 0.1 s before each deal except at slot 0, and only
    /// before slots that are actually empty.
    /// </summary>
    public IEnumerator DealNextCard()
    {
        for(int i = 0; i < The.One.xpMgr.levelInfo.maxCardsInHand; i++)
        {
            if(_cardSlotGOs[(CardSlot)i].transform.childCount == 0)
            {
                if(!The.One.persistenceMgr.isTurboMode && i > 0)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                DealCard((CardSlot)i);
            }
        }
    }

    /// <summary>
    /// Finds the first empty slot. If the hand is full, it frees a random slot, preferring slots
    /// whose card is not one of the two trap names, and falls back to any slot when every card is a
    /// trap. It then deals the named card there with animation and waits for cardHolograms to
    /// drain.
    /// </summary>
    public IEnumerator InsertTrapCard(string cardName)
    {
        // Length marks "no empty slot found yet".
        CardSlot emptyCardSlot = CardSlot.Length;

        List<CardSlot> discardables = new List<CardSlot>();

        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount == 0)
            {
                emptyCardSlot = kvp.Key;
                // After this break discardables is incomplete, but it is used only when no empty
                // slot was found, and in that case the scan went through every slot.
                break;
            }

            CombatCard childCard = cardSlotGO.GetComponentInChildren<CombatCard>();

            if(childCard.card.cardName != "MUTATE INTRUDER!" && childCard.card.cardName != "SPACE GARBAGE")
            {
                discardables.Add(kvp.Key);
            }
        }

        if(emptyCardSlot == CardSlot.Length)
        {
            if(discardables.Count > 0)
            {
                emptyCardSlot = discardables[Random.Range(0, discardables.Count)];
            }
            else
            {
                // Random.Range with int arguments excludes the upper bound, so this picks slot 0
                // to 5.
                emptyCardSlot = (CardSlot)Random.Range(0, (int)CardSlot.Length);
            }

            GameObject discardGO = _cardSlotGOs[emptyCardSlot].GetComponentInChildren<CombatCard>().gameObject;
            // Discard reparents the card or recycles it, which empties the slot before the new
            // card is placed in it.
            Discard(discardGO); 
        }

        GameObject cardGO = The.One.combatCardPool.Pop();
        CombatCard combatCard = cardGO.GetComponent<CombatCard>();
        combatCard.Configure(cardName, false, 0.0f, 0.0f);
        combatCard.tapEnabled = false;
        combatCard.doubleTapEnabled = false;

        DealCard(cardGO, emptyCardSlot, true);

        while(cardHolograms.Count > 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Draws from the team's pile with -1 as the second argument. If the pile yields null, the
    /// overload below logs a warning and the slot stays empty.
    /// </summary>
    public void DealCard(CardSlot cardSlot)
    {
        GameObject cardGO = The.One.battleMgr.cardPileMgr.Draw(team, -1);

        DealCard(cardGO, cardSlot);
    }

    /// <summary>
    /// Placing a card means making it a child of the slot object, because the rest of the class
    /// treats a slot with a child as filled. The card is centred in the slot with its z kept, and
    /// its taps are turned off; callers must call EnableAllCards afterwards.
    /// </summary>
    public void DealCard(GameObject cardGO, CardSlot cardSlot, bool animate = true)
    {
        if(cardGO != null)
        {
            cardGO.transform.parent = _cardSlotGOs[cardSlot].transform;
            cardGO.transform.localPosition = new Vector3(0, 0, cardGO.transform.localPosition.z);
            cardGO.GetComponent<CombatCard>().tapEnabled = false;
            cardGO.GetComponent<CombatCard>().doubleTapEnabled = false;

            if(animate && !The.One.persistenceMgr.isTurboMode)
            {
            }
        }
        else
        {
            Debug.LogWarning("DealCard Error: Tried to deal a null card to card slot " + cardSlot);
        }
    }

    /// <summary>
    /// Unless the on-rails tutorial is running, this first restores each held card's cost to the
    /// value from csvMgr, undoing changes such as PsychicAssault's. It then fills the empty slots,
    /// waits for the holograms and only then resets the per-turn use count.
    /// </summary>
    public IEnumerator Deal()
    {
        if(!The.One.gameMgr.isOnRailsTutorial)
        {
            foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
            {
                GameObject cardSlotGO = kvp.Value;

                if(cardSlotGO.transform.childCount > 0)
                {
                    CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                    if(combatCard != null)
                    {
                        Card originalCard = The.One.csvMgr.GetCard(combatCard.card.cardName);
                        combatCard.card.cost = originalCard.cost;
                        combatCard.Redraw();
                    }
                }
            }
        }

        yield return StartCoroutine(DealNextCard());

        while(cardHolograms.Count > 0)
        {
            yield return null;
        }

        _cardsUsedThisTurn = 0;
    }

    /// <summary>
    /// Cards named "MUTATE INTRUDER!" or "SPACE GARBAGE" are recycled. Any other card has its cost
    /// restored, is added to the team's discard pile list and is moved under the matching discard
    /// pile object. Moving it there frees its slot.
    /// </summary>
    public void Discard(GameObject cardGO)
    {
        CombatCard combatCard = cardGO.GetComponent<CombatCard>();

        string cardName = combatCard.card.cardName;

        if(cardName == "MUTATE INTRUDER!" || cardName == "SPACE GARBAGE")
        {
            combatCard.Recycle();
        }
        else
        {
            Card originalCard = The.One.csvMgr.GetCard(cardName);
            combatCard.card.cost = originalCard.cost;
            combatCard.Redraw();

            The.One.battleMgr.cardPileMgr.discardPiles[team].Add(cardGO);

            // Any team other than BlueTeam uses the yellow discard pile.
            if(team == Team.BlueTeam)
            {
                cardGO.transform.parent = The.One.battleMgr.cardPileMgr.discardPileBlueGO.transform;
            }
            else
            {
                cardGO.transform.parent = The.One.battleMgr.cardPileMgr.discardPileYellowGO.transform;
            }

            cardGO.transform.localPosition = new Vector3(0, 0, cardGO.transform.localPosition.z);
        }
    }

    public void DiscardAll()
    {
        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                // Takes the slot's first child as the card without checking it for a CombatCard.
                Discard(cardSlotGO.transform.GetChild(0).gameObject);
            }
        }
    }

    /// <summary>
    /// The order is: discard the whole hand, wait one frame, deal a full hand, wait until
    /// cardHolograms is empty, then enable taps. Deal resets _cardsUsedThisTurn along the way.
    /// </summary>
    public IEnumerator ReDraw()
    {
        DiscardAll();

        yield return null;

        yield return StartCoroutine(Deal());

        while(cardHolograms.Count > 0)
        {
            yield return null;
        }

        EnableAllCards();
    }

    /// <summary>
    /// Returns true only when no slot has any child, whatever its type. It checks every slot rather
    /// than stopping at the first filled one.
    /// </summary>
    public bool IsEmpty()
    {
        bool isEmpty = true;

        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                isEmpty = false;
            }
        }

        return isEmpty;
    }

    /// <summary>
    /// Matches the card name exactly and returns the cards in slot enumeration order; the list is
    /// empty if none match.
    /// </summary>
    public List<CombatCard> InstancesOfCard(string cardName)
    {
        List<CombatCard> combatCards = new List<CombatCard>();

        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                if(combatCard != null)
                {
                    if(combatCard.card.cardName == cardName)
                    {
                        combatCards.Add(combatCard);
                    }
                }
            }
        }

        return combatCards;
    }

    /// <summary>
    /// Gives the same count as InstancesOfCard(cardName).Count without building a list.
    /// </summary>
    public int HowManyOfThisCardInHand(string cardName)
    {
        int total = 0;

        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                if(combatCard != null)
                {
                    if(combatCard.card.cardName == cardName)
                    {
                        total++;
                    }
                }
            }
        }

        return total;
    }

    /// <summary>
    /// Delegates the test to Card.HasAbility for each held card.
    /// </summary>
    public List<CombatCard> CardsWithAbility(string abilityName)
    {
        List<CombatCard> combatCards = new List<CombatCard>();

        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                if(combatCard != null)
                {
                    if(combatCard.card.HasAbility(abilityName))
                    {
                        combatCards.Add(combatCard);
                    }
                }
            }
        }

        return combatCards;
    }

    /// <summary>
    /// Turns off both tap and double tap on every held card, the same state that DealCard leaves a
    /// card in.
    /// </summary>
    public void DisableAllCards()
    {
        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                if(combatCard != null)
                {
                    combatCard.tapEnabled = false;
                    combatCard.doubleTapEnabled = false;
                }
            }
        }
    }

    public void EnableAllCards()
    {
        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                if(combatCard != null)
                {
                    combatCard.tapEnabled = true;
                    combatCard.doubleTapEnabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Deals at most one card, into the lowest empty slot below maxCardsInHand, then waits for the
    /// holograms. If no such slot is empty, only the wait runs.
    /// </summary>
    public IEnumerator Resupply()
    {
        for(int i = 0; i < The.One.xpMgr.levelInfo.maxCardsInHand; i++)
        {
            if(_cardSlotGOs[(CardSlot)i].transform.childCount == 0)
            {
                DealCard((CardSlot)i);
                break;
            }
        }
        
        while(cardHolograms.Count > 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Discards one random card that is neither trap card, and adds one to
    /// medalMgr.cardsUsedThisTurn rather than to this hand's own counter. If only trap cards or no
    /// cards are held, it just plays the fail sound.
    /// </summary>
    public IEnumerator BrainJab()
    {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

        List<CombatCard> cardsToChooseFrom = new List<CombatCard>();

        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                if(combatCard != null && combatCard.card != null && combatCard.card.cardName != "SPACE GARBAGE" && combatCard.card.cardName != "MUTATE INTRUDER!")
                {
                    cardsToChooseFrom.Add(combatCard);
                }
            }
        }

        if(cardsToChooseFrom.Count > 0)
        {
            CombatCard combatCard = cardsToChooseFrom[Random.Range(0, cardsToChooseFrom.Count)];
            Discard(combatCard.gameObject);

            The.One.medalMgr.cardsUsedThisTurn++;

            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Discards up to three cards with the Push role, in slot enumeration order. Trap cards are not
    /// filtered out here, so Discard recycles any trap card that has this role.
    /// </summary>
    public IEnumerator AirlockMishap()
    {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

        int discarded = 0;

        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                if(combatCard != null)
                {
                    if(combatCard.card.role == CardRole.Push)
                    {
                        Discard(combatCard.gameObject);

                        The.One.medalMgr.cardsUsedThisTurn++;

                        discarded++;

                        // The third discard breaks out before the pause. For example, with four
                        // Push cards the first three are discarded, with a 0.25 s pause after only
                        // the first and second.
                        if(discarded == 3)
                        {
                            break;
                        }

                        yield return new WaitForSeconds(0.25f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same three-card limit and pause pattern as AirlockMishap, but for cards with the
    /// Offensive role.
    /// </summary>
    public IEnumerator BloksShout()
    {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

        int discarded = 0;

        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                if(combatCard != null)
                {
                    if(combatCard.card.role == CardRole.Offensive)
                    {
                        Discard(combatCard.gameObject);

                        The.One.medalMgr.cardsUsedThisTurn++;

                        discarded++;

                        if(discarded == 3)
                        {
                            break;
                        }

                        yield return new WaitForSeconds(0.25f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same pattern again for Tactic cards, and unlike the other two it skips the two trap
    /// cards by name.
    /// </summary>
    public IEnumerator BrainBlast()
    {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

        int discarded = 0;

        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                if(combatCard != null)
                {
                    if(combatCard.card.role == CardRole.Tactic && combatCard.card.cardName != "SPACE GARBAGE" && combatCard.card.cardName != "MUTATE INTRUDER!")
                    {
                        Discard(combatCard.gameObject);

                        The.One.medalMgr.cardsUsedThisTurn++;

                        discarded++;

                        if(discarded == 3)
                        {
                            break;
                        }

                        yield return new WaitForSeconds(0.25f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the hand and then, one frame later, deals only into slots 0 to 3 (TopLeft to
    /// BottomLeft; BottomCenter is 4). This ignores maxCardsInHand and turbo mode, pausing 0.1 s
    /// before each deal after the first. It neither resets the turn counter nor enables taps.
    /// </summary>
    public IEnumerator ReconAdvance()
    {
        DiscardAll();

        yield return null;

        for(int i = 0; i < (int)CardSlot.BottomCenter; i++)
        {
            if(_cardSlotGOs[(CardSlot)i].transform.childCount == 0)
            {
                if(i > 0)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                DealCard((CardSlot)i);
            }
        }

        while(cardHolograms.Count > 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Adds 13 to the cost of every held card and redraws it. Deal and Discard later reset the cost
    /// from csvMgr.
    /// </summary>
    public void PsychicAssault()
    {
        foreach(KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;

            if(cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();

                if(combatCard != null)
                {
                    combatCard.card.cost += 13;
                    combatCard.Redraw();
                }
            }
        }
    }
}
