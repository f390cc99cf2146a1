// Stand-in for the app store's billing: there is no store here, so every purchase is answered unpaid
// and no price is known. Only a test's own call (MarkPaid) may mark a product paid.
using System;
using System.Collections.Generic;

public static class BillingStore
{
    static readonly HashSet<string> paid = new HashSet<string>();

    /// <summary>The store's price text for a product: none here.</summary>
    public static string GetPrice(string productId) { return null; }

    /// <summary>Asks the store to buy a product; done(productId, paid) answers.</summary>
    public static void Purchase(string productId, Action<string, bool> done) { done(productId, paid.Contains(productId)); }

    /// <summary>For a test's own call only.</summary>
    public static void MarkPaid(string productId) { paid.Add(productId); }
}
