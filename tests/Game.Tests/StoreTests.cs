/*
 * Checks buying the shadownerd pack. A purchase that was never paid fails and leaves ownedSkus
 * empty. One marked as paid through Billing.PayForTest is saved to prefs, and the main menu then
 * offers ShadowNerd's battle.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests
{
   [Fact]
   public void BuyingFromTheDebriefsFunClubIsRefusedAndUnlocksNothing() {
      Game game = EndingTests.Veteran();
      EndingTests.Win(game, "Fancybot");
      game.Do("wait 20");
      game.Do("tap FunClubJoinButton");
      // The screen lists each control with a state word before its path: "tap" marks one that
      // takes taps, and "off" one that doesn't.
      Assert.Contains("tap   Store(Clone)/shadownerd/BuyButton", game.screen);

      game.Do("tap shadownerd/BuyButton");
      Assert.Contains("PURCHASE FAILED: UNPAID", game.screen);
      Assert.Contains("tap   Store(Clone)/shadownerd/BuyButton", game.screen);
      // LoadPrefs reads back what was saved, so the check is on the stored SKUs, not only on what
      // is held in memory.
      The.One.persistenceMgr.LoadPrefs();
      Assert.Empty(The.One.persistenceMgr.ownedSkus);

      game.Do("tap BackButton");
      Assert.Contains("tap   MainMenu(Clone)/MenuButtons/StoreButton", game.screen);
      Assert.DoesNotContain("tap   Store(Clone)", game.screen);
      Assert.False(game.console.Find("ShadowNerdButton").activeInHierarchy);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void APaidShadowNerdPackIsSavedAndTheMainMenuOffersItsBattle() {
      Game game = Game.AtMainMenu();
      game.Do("tap StoreButton");
      // The SKU is marked as paid before the Buy tap, which lets the purchase succeed.
      Billing.PayForTest("shadownerd");

      game.Do("tap shadownerd/BuyButton");
      Assert.Contains("off   Store(Clone)/shadownerd/BuyButton", game.screen);
      Assert.DoesNotContain("PURCHASE FAILED", game.screen);
      The.One.persistenceMgr.LoadPrefs();
      Assert.Equal(new[] { "shadownerd" }, The.One.persistenceMgr.ownedSkus);

      game.Do("tap BackButton");
      // Once the pack is owned the promo button is hidden, and ShadowNerd's own button leads on to
      // the battle confirmation.
      Assert.False(game.console.Find("ShadowNerdPromoButton").activeInHierarchy);
      game.Commander("ShadowNerd");
      Assert.Contains("tap   BattleConfirm(Clone)/Deck1Button", game.screen);
      Assert.Empty(Engine.Errors);
   }
}
