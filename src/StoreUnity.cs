using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store: a buy button for each product the game reads from ownedSkus, and a back button to the
/// main menu. A buy goes through billing; only a purchase it confirms is added to ownedSkus and saved.
/// </summary>
public class StoreUnity : MonoBehaviour
{
   public static readonly string[] skus = { "shadownerd", "funclub", "traxxfalcons", "andoroidjunior", "blobxzone", "captdefensor", "longbowpanzer" };

   /// <summary>
   /// One per entry of skus, in the same order.
   /// </summary>
   public UIButton[] buyButtons;
   public SpriteText messageLabel;

   public void Awake() {
      foreach( UIButton button in buyButtons ) {
         button.SetInputDelegate(BuyInputDelegate);
      }
      Util.MoveOffScreen(gameObject);
   }

   public void Show() {
      messageLabel.Text = string.Empty;
      // Products already owned cannot be bought again.
      for( int i = 0; i < skus.Length; i++ ) {
         buyButtons[i].controlIsEnabled = !The.One.persistenceMgr.ownedSkus.Contains(skus[i]);
      }
      Util.CenterOnScreen(gameObject);
   }

   void BuyInputDelegate(ref POINTER_INFO ptr) {
      if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
         Billing.Purchase(skus[Array.IndexOf(buyButtons, ptr.targetObj)], PurchaseSucceeded, PurchaseFailed);
      }
   }

   void PurchaseSucceeded(string sku) {
      The.One.persistenceMgr.ownedSkus.Add(sku);
      The.One.persistenceMgr.SavePrefs();
      messageLabel.Text = string.Empty;
      buyButtons[Array.IndexOf(skus, sku)].controlIsEnabled = false;
   }

   void PurchaseFailed(string sku, string reason) {
      messageLabel.Text = "PURCHASE FAILED: " + reason.ToUpper();
   }

   public void BackTapped() {
      Util.MoveOffScreen(gameObject);
      The.One.mainMenu.Show();
   }
}
