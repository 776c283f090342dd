// Stand-in of the app store: it answers unpaid and never raises PurchaseSucceeded by itself;
// only a test's own call may.
using System;
using UnityEngine;

namespace OnePF.WP8
{
    public static class Store
    {
        public static event Action<string, string> PurchaseSucceeded;

        public static void PurchaseProduct(string sku, string payload) => Engine.Log("Store: " + sku + " not paid");

        // For tests only: a purchase that went through.
        internal static void succeed(string sku, string payload) => PurchaseSucceeded?.Invoke(sku, payload);
    }
}
