using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The enemy's hand of face-down cards, the counterpart of CardHand. The cards lie in a row under
/// this object in the order dealt, and are also sorted into buckets by hand priority, which the
/// AI scans in priority order (None last).
/// </summary>
public class CardHandYellow : MonoBehaviour
{
   public Dictionary<AI.HandPriority, List<CombatCardYellow>> cardHandBuckets;

   private List<CombatCardYellow> _cards;

   /// <summary>
   /// The opposing commander's hand size from the commanders table.
   /// </summary>
   private int handSize { get { return The.One.battleMgr.AI.commanderInfo.handSize; } }

   public void Awake() {
      _cards = new List<CombatCardYellow>();
      cardHandBuckets = new Dictionary<AI.HandPriority, List<CombatCardYellow>>();
      foreach( AI.HandPriority priority in System.Enum.GetValues(typeof(AI.HandPriority)) ) {
         if( priority != AI.HandPriority.None ) {
            cardHandBuckets[priority] = new List<CombatCardYellow>();
         }
      }
      cardHandBuckets[AI.HandPriority.None] = new List<CombatCardYellow>();
   }

   /// <summary>
   /// Returns the cards still held to their pool; cards already recycled elsewhere are left alone.
   /// </summary>
   public void Reset() {
      foreach( CombatCardYellow combatCard in _cards ) {
         if( combatCard != null && combatCard.transform.parent == transform ) {
            combatCard.Recycle();
         }
      }
      _cards.Clear();
      foreach( List<CombatCardYellow> bucket in cardHandBuckets.Values ) {
         bucket.Clear();
      }
   }

   /// <summary>
   /// Writes the card codes by position in the hand.
   /// </summary>
   public void SaveState(ES2Writer writer) {
      Dictionary<int, string> cardCodeMap = new Dictionary<int, string>();
      for( int i = 0; i < _cards.Count; i++ ) {
         cardCodeMap[i] = _cards[i].card.code;
      }
      writer.Write<int, string>(cardCodeMap, "hy-cnms");
   }

   /// <summary>
   /// Expects the hand to be empty beforehand. Trap cards come back as gimmicks with the skull back.
   /// </summary>
   public void RestoreState(ES2Reader reader) {
      Dictionary<int, string> cardCodeMap = reader.ReadDictionary<int, string>("hy-cnms");
      for( int i = 0; i < cardCodeMap.Count; i++ ) {
         GameObject cardGO = The.One.combatCardYellowPool.Pop();
         CombatCardYellow combatCard = cardGO.GetComponent<CombatCardYellow>();
         combatCard.Configure(cardCodeMap[i]);
         combatCard.isGimmick = combatCard.card.cardName == "MUTATE INTRUDER!" || combatCard.card.cardName == "SPACE GARBAGE";
         combatCard.cardBackSprite.PlayAnim(combatCard.isGimmick ? "skull" : "back");
         AddCard(cardGO);
      }
   }

   /// <summary>
   /// Fills the hand up to the hand size from the yellow draw pile. The cards are dealt at once, so
   /// a bare call deals as well as a started or yielded one; the coroutine returned has nothing
   /// left to do.
   /// </summary>
   public IEnumerator Deal() {
      while( _cards.Count < handSize && DealCard() ) {
      }
      return Dealt();
   }

   private IEnumerator Dealt() {
      yield break;
   }

   /// <summary>
   /// Draws one card into the hand; false when both piles are empty.
   /// </summary>
   private bool DealCard() {
      GameObject cardGO = The.One.battleMgr.cardPileMgr.Draw(Team.YellowTeam);
      if( cardGO == null ) {
         return false;
      }
      AddCard(cardGO);
      return true;
   }

   private void AddCard(GameObject cardGO) {
      CombatCardYellow combatCard = cardGO.GetComponent<CombatCardYellow>();
      _cards.Add(combatCard);
      cardHandBuckets[combatCard.card.handPriority].Add(combatCard);
      cardGO.transform.parent = transform;
      Arrange();
   }

   /// <summary>
   /// Lays the cards out left to right, a card's width plus one unit apart.
   /// </summary>
   private void Arrange() {
      for( int i = 0; i < _cards.Count; i++ ) {
         Transform cardTransform = _cards[i].transform;
         cardTransform.localPosition = new Vector3(i * (_cards[i].cardBackSprite.width + 1.0f), 0, cardTransform.localPosition.z);
      }
   }

   /// <summary>
   /// Takes the card out of the hand. Gimmick (trap) cards go back to the pool; other cards go on
   /// the yellow discard pile, so a later draw can reshuffle them.
   /// </summary>
   public void Discard(GameObject cardGO) {
      CombatCardYellow combatCard = cardGO.GetComponent<CombatCardYellow>();
      _cards.Remove(combatCard);
      cardHandBuckets[combatCard.card.handPriority].Remove(combatCard);
      Arrange();

      if( combatCard.isGimmick ) {
         combatCard.Recycle();
      } else {
         The.One.battleMgr.cardPileMgr.discardPiles[Team.YellowTeam].Add(cardGO);
         cardGO.transform.parent = The.One.battleMgr.cardPileMgr.discardPileYellowGO.transform;
         cardGO.transform.localPosition = new Vector3(0, 0, cardGO.transform.localPosition.z);
      }
   }

   public List<CombatCardYellow> InstancesOfCard(string cardName) {
      return _cards.FindAll(combatCard => combatCard.card.cardName == cardName);
   }

   public List<CombatCardYellow> CardsWithAbility(string abilityName) {
      return _cards.FindAll(combatCard => combatCard.card.HasAbility(abilityName));
   }

   /// <summary>
   /// Adds a trap card as a gimmick with the skull back. A full hand first loses a random card,
   /// an ordinary one while there is any.
   /// </summary>
   public IEnumerator InsertTrapCard(string cardName) {
      if( _cards.Count > 0 && _cards.Count >= handSize ) {
         List<CombatCardYellow> discardables = _cards.FindAll(combatCard => !combatCard.isGimmick);
         if( discardables.Count == 0 ) {
            discardables = _cards;
         }
         Discard(discardables[Random.Range(0, discardables.Count)].gameObject);
      }

      GameObject cardGO = The.One.combatCardYellowPool.Pop();
      CombatCardYellow trapCard = cardGO.GetComponent<CombatCardYellow>();
      trapCard.Configure(cardName);
      trapCard.isGimmick = true;
      trapCard.cardBackSprite.PlayAnim("skull");
      AddCard(cardGO);
      yield break;
   }

   public IEnumerator AirlockMishap() {
      return DiscardUpToThree(CardRole.Push);
   }

   public IEnumerator BloksShout() {
      return DiscardUpToThree(CardRole.Offensive);
   }

   public IEnumerator BrainBlast() {
      return DiscardUpToThree(CardRole.Tactic);
   }

   /// <summary>
   /// Discards up to three ordinary cards of the role in hand order, 0.25 s apart; no wait after
   /// the third.
   /// </summary>
   private IEnumerator DiscardUpToThree(CardRole role) {
      The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

      int discarded = 0;
      foreach( CombatCardYellow combatCard in new List<CombatCardYellow>(_cards) ) {
         if( combatCard.card.role == role && !combatCard.isGimmick ) {
            Discard(combatCard.gameObject);
            discarded++;
            if( discarded == 3 ) {
               break;
            }
            yield return new WaitForSeconds(0.25f);
         }
      }
   }

   /// <summary>
   /// Discards the whole hand, then deals a new one.
   /// </summary>
   public IEnumerator ReconAdvance() {
      foreach( CombatCardYellow combatCard in new List<CombatCardYellow>(_cards) ) {
         Discard(combatCard.gameObject);
      }
      yield return null;
      Deal();
   }

   /// <summary>
   /// Deals one card if the hand has room.
   /// </summary>
   public IEnumerator Resupply() {
      if( _cards.Count < handSize ) {
         DealCard();
      }
      yield break;
   }

   /// <summary>
   /// Discards one random ordinary card.
   /// </summary>
   public IEnumerator BrainJab() {
      The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

      List<CombatCardYellow> cardsToChooseFrom = _cards.FindAll(combatCard => !combatCard.isGimmick);
      if( cardsToChooseFrom.Count > 0 ) {
         Discard(cardsToChooseFrom[Random.Range(0, cardsToChooseFrom.Count)].gameObject);
         yield return new WaitForSeconds(0.25f);
      }
   }
}
