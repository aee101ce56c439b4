// Stands in for OpenIAB's (OnePF) Inventory and SkuDetails, which the game names globally, and for the
// AppRater plug-in, which logs each counted game to EngineHost.Host.Log.
using System.Collections.Generic;
using EngineHost;

public class SkuDetails
{
    public string Sku { get; set; }
    public string Price { get; set; }
}

public class Inventory
{
    readonly List<SkuDetails> mSkus = new List<SkuDetails>();
    public List<SkuDetails> GetAllAvailableSkus() { return new List<SkuDetails>(mSkus); }
    public void AddSkuDetails(SkuDetails d) { mSkus.Add(d); }
}

public static class AppRater
{
    static int sGameCount;
    public static void IncrementGameCount() { Host.Log.Add("AppRater game count " + ++sGameCount); }
}
