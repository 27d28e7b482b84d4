// Stand-in for the store's purchasing API (UnityEngine.Purchasing): every purchase answers unpaid, unless a test paid for it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
   public static class Billing {
      private static HashSet<string> paidForTest = new HashSet<string>();

      // Calls failed(sku, "unpaid"), or succeeded(sku) once after a test's PayForTest(sku).
      public static void Purchase(string sku, Action<string> succeeded, Action<string, string> failed) {
         if (paidForTest.Remove(sku)) succeeded(sku);
         else failed(sku, "unpaid");
      }

      // Only a test calls this; nothing in the game or program does.
      public static void PayForTest(string sku) { paidForTest.Add(sku); }
   }
}
