namespace AI
{
   /// <summary>
   /// A card's priority in the enemy's hand (the cards table's hand_priority). The enemy plays the
   /// first affordable card from Highest to Lowest; None, for cards without one, comes last.
   /// </summary>
   public enum HandPriority
   {
      None,
      Highest,
      High,
      Medium,
      Low,
      Lowest
   }
}
