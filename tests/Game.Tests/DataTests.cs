/*
 * Checks that the loaded CSV tables hold every unit, tactic, ability, deck, commander, level and
 * score key the game looks up by name, and that the CSV reader splits and skips rows as expected.
 * The first fact builds a Game, takes its CsvMgr through The.One and walks the fixed name arrays
 * declared at the top, then every card row. The tactic arrays are split by the troop type each
 * card must carry. The parser fact writes its own file into the CSV folder, reads it back as
 * CsvDeck rows and deletes it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
   /// <summary>
   /// Each name only has to resolve to a non-null card; role and type are not checked here.
   /// </summary>
   static readonly string[] Units = { "SMC GRUNT", "COMMANDO", "TRAVEL HATEBIT", "SHADOW BUNKER", "SECTION EIGHTER",
      "ARMOR COLUMN", "ASTRO NINJA", "MUTATRO", "MUTATE INTRUDER", "RESERVE SOLDIER", "FUNGOIDS", "DEATH HAWK", "SMC TITAN",
      "MUTATE HUNTER", "HOVER DOZER", "BIO SAUCER", "MUTATE SWARM", "VTOL FIRELICH", "COSMO WRECKER", "COSMO CAT",
      "SUPPORT GUNNER", "COSMIUM ENGINEER", "MUTATE SHRIEKER", "COMBAT DATABOT", "LT. NAILS", "OMEGA TANK", "ZERO CLONE" };
   // Tactics.Execute's cases: those that need a lane, those run on the whole board, those that take either.
   static readonly string[] LaneTactics = { "ARM GRENADES!", "ARMOR COLUMN!", "ARMOR RESUPPLY!", "ARTILLERY BARRAGE!",
      "FIRE AT WILL!", "FORM MUTATRO", "GENERATE CLONE", "GRAVITY SMASH", "GUERRILLA STRIKE!", "GUNG HO!", "KILL! KILL!",
      "MAN UP!", "MEDIC DISPATCH!", "MIND CONTROL", "MUTATE INTRUDER!", "NEURAL LEECH", "ORBITAL PHASER!", "PUSH THROUGH!",
      "QUANTUM OVERLOAD", "REALITY SCRAMBLE", "SAUCER JACK", "SEND THE RESERVES!", "SET CHARGES!", "STRAFING RUN!",
      "TRANSPORT SEAL", "VOLATILE BLOOD!" };
   /// <summary>
   /// These tactics must carry any troop type except TargetLane.
   /// </summary>
   static readonly string[] BoardTactics = { "AIRLOCK MISHAP", "BIOAGENT HX", "BLOK'S SHOUT!", "BRAIN BLAST!",
      "DEPLOY SEMTEX!", "ENTRENCH!", "LASER UPGRADE", "MIND UPGRADE!", "MUTATE BIOWEAPON", "ORGANIC ALLOYS", "OSCAR MIKE!",
      "PSYCHIC ASSAULT", "RECON ADVANCE!", "REMEMBER T-ZAN!", "REVERSE TIME", "SPACE DUMP", "SPACE GARBAGE", "SPORE BURST",
      "UNSTABLE PHASER!" };
   /// <summary>
   /// Only the Tactic role is checked for these, so either troop type passes.
   /// </summary>
   static readonly string[] EitherTactics = { "ASTRO NINJAS!", "ELECWAVE", "PSIONIC ZAPWAVE", "TELEPATH RECON" };
   /// <summary>
   /// Ability names that must exist in the ability table whether or not any card row lists them.
   /// </summary>
   static readonly string[] RuntimeAbilities = { "SPLASH", "ARMOR", "C4", "COUNTER STRIKE", "ARMOR PIERCING", "PENETRATE",
      "DOUBLE TIME", "PUSHBACK", "SELF DESTRUCT", "SCROUNGE", "COUNTERSPY", "PROFESSOR", "STRUCTURE" };

   [Fact]
   public void TheGameLoadsTablesHoldingEveryKeyTheCodeNames() {
      // The Game constructor is expected to have loaded the tables before isReady is read.
      new Game();
      CsvMgr csv = The.One.csvMgr;
      Assert.True(csv.isReady);

      foreach( string name in Units ) Assert.NotNull(csv.GetCard(name));
      foreach( string name in LaneTactics ) Assert.Equal(Troop.Type.TargetLane, csv.GetCard(name).troopType);
      foreach( string name in BoardTactics ) Assert.NotEqual(Troop.Type.TargetLane, csv.GetCard(name).troopType);
      foreach( string name in LaneTactics.Concat(BoardTactics).Concat(EitherTactics) ) Assert.Equal(CardRole.Tactic, csv.GetCard(name).role);
      // Every card row, not just the named ones, must have a role, a troop type, a cost from 1 to
      // 20 inclusive, a tactic entry when it is a tactic, and only abilities the ability table
      // knows.
      foreach( CsvCard row in csv.cards ) {
         Card card = csv.GetCard(row.name);
         Assert.NotEqual(CardRole.None, card.role);
         Assert.NotEqual(Troop.Type.None, card.troopType);
         Assert.InRange(card.cost, 1, 20);
         if( card.role == CardRole.Tactic ) Assert.True(csv.tacticDict.ContainsKey(card.cardName), card.cardName);
         foreach( string ability in card.abilityValues.Keys ) Assert.NotNull(csv.GetAbility(ability));
      }
      foreach( string ability in RuntimeAbilities ) Assert.NotNull(csv.GetAbility(ability));

      foreach( string deck in new[] { "STARTER DECK", "STARTER NUMERALS", "TUTORIAL NUMERALS" } ) Assert.NotEmpty(csv.GetDeck(deck));
      // Walks the enum by value, so every value from SgtSlam through ShadowNerd inclusive counts
      // as a commander.
      for( EnemyCommander commander = EnemyCommander.SgtSlam; commander <= EnemyCommander.ShadowNerd; commander++ ) {
         CommanderInfo info = csv.GetCommanderInfo(commander);
         Assert.True(info.hp > 0 && info.meta[8] > 0, info.name);
         // Decks are looked up by the commander's sprite name, while owned cards are looked up by
         // its card-owner name.
         List<string> deck = csv.GetDeck(GameMgr.SpriteNameForCommander(commander));
         Assert.NotEmpty(deck);
         Assert.All(csv.GetDeck("STARTER DECK").Concat(deck), name => Assert.NotNull(csv.GetCard(name)));
         List<Card> own = csv.GetCardsByOwner(GameMgr.CardOwnerNameForCommander(commander));
         // The owner must hold at least one card of each of the three rarities.
         foreach( CardRarity rarity in new[] { CardRarity.Common, CardRarity.Rare, CardRarity.SuperRare } ) Assert.Contains(own, c => c.rarity == rarity);
         // SgtSlam needs the owned rarities above but skips the random Rare and SuperRare draw
         // checks.
         if( commander == EnemyCommander.SgtSlam ) continue;
         Assert.NotEmpty(csv.GetRandomNumberForOwnerAndRarity(GameMgr.CardOwnerNameForCommander(commander), CardRarity.Rare, null));
         Assert.NotEmpty(csv.GetRandomNumberForOwnerAndRarity(GameMgr.CardOwnerNameForCommander(commander), CardRarity.SuperRare, null));
      }
      Assert.True(csv.GetCommanderInfo(EnemyCommander.Fancybot).level <= 1);

      // Levels 1 to 21 must each report their own number, start at 0 XP and rise strictly; level
      // 2, for example, must need more than level 1's 0.
      for( int n = 1; n <= 21; n++ ) {
         Assert.Equal(n, csv.GetLevel(n).level);
         Assert.True(n == 1 ? csv.GetLevel(n).xp == 0 : csv.GetLevel(n).xp > csv.GetLevel(n - 1).xp);
      }

      List<string> events = new List<string> { "TUTORIAL", "VICTORY_IN_OVER_10", "CALCULORD_BONUS_1", "CALCULORD_BONUS_2",
         "ENEMY_BASE_1_DAMAGE", "OVERKILL_HP", "EACH_HP_AFTER_VICTORY", "STARNERD_BONUS", "STARNERD_AND_2XCALCULORD" };
      // With the 9 fixed names, the loops add 19 rating keys (0 to 18), 20 victory and kill keys
      // and 6 card-played keys, 54 names in all.
      for( int n = 0; n <= 18; n++ ) events.Add("CALCULORD_RATING_" + n);
      for( int n = 1; n <= 10; n++ ) events.AddRange(new[] { "VICTORY_IN_" + n, "UNIT_KILLED_" + n });
      for( int n = 1; n <= 6; n++ ) events.Add("CARD_PLAYED_" + n);
      foreach( string name in events ) Assert.True(csv.scoreAmountDict.ContainsKey(name), name);

      Assert.NotEmpty(csv.GetDialog("WORD BUBBLE", "RANDOM"));
   }

   [Fact]
   public void ParserSplitsOutsideQuotesAndDropsRowsNotAsWideAsTheHeader() {
      string file = Path.Combine(Resources.folder, "CSV", "parser-test.csv");
      // The header is three wide: A keeps its quoted comma as one field, B has two fields and C
      // four so both are dropped, the blank and whitespace-only lines are skipped, and D's leading
      // spaces and quotes are stripped.
      File.WriteAllText(file, "any,header,names\nA,\"x, y\",1\nB,2\n\n   \nC,3,4,5\n  D,\"z\",6\n");
      try {
         // The header's names match no CsvDeck field, so the values land by column position in
         // deck_name, card and qty.
         CsvDeck[] rows = CsvReaderX.GetCsvItemArray(typeof(CsvDeck), "parser-test").Cast<CsvDeck>().ToArray();

         Assert.Equal(2, rows.Length);
         Assert.Equal("x, y", rows[0].card);
         Assert.Equal(new[] { "D", "z", "6" }, new[] { rows[1].deck_name, rows[1].card, rows[1].qty });
      } finally {
         File.Delete(file);
      }
   }

   [Fact]
   public void ACardIsFoundByItsCode() {
      new Game();
      Card grunt = The.One.csvMgr.GetCard("SMC GRUNT");

      // First letter, Base64 of "SMC GRUNT" without '+', '/', '=', last letter.
      Assert.Equal("SU01DIEdSVU5UT", grunt.code);
      // The code works as a lookup key for GetCard just as the name does.
      Assert.Equal("SMC GRUNT", The.One.csvMgr.GetCard(grunt.code).cardName);
   }
}
