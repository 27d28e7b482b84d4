namespace AI
{
   /// <summary>
   /// The lane tests a card's lane_priorities name; UtilAI applies them.
   /// </summary>
   public enum LanePriority
   {
      None,
      AnyTroop,
      Enemy,
      Friendly,
      EnemyWithRole,
      FriendlyWithRole,
      EnemyWithType,
      FriendlyWithType,
      EnemyWithAbility,
      FriendlyWithAbility,
      EnemyWithoutAbility,
      FriendlyWithoutAbility,
      FewestEnemies,
      FewestFriendlies,
      MostEnemies,
      MostFriendlies,
      StrongestEnemy,
      HealthiestEnemy,
      FewerUnitsThanCurrentHealth,
      MoreEnemyThanFriendly,
      NotSealed
   }
}
