// Stand-in for the Google Analytics plug-in: nothing is sent; each hit is logged and, unless the
// tracker runs dry, kept in Hits.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string trackingCode;
    public string bundleIdentifier;
    public string bundleVersion;

    public readonly List<string> Hits = new List<string>();

    private bool dryRun;

    public void SetDryRun(bool dryRun)
    {
        this.dryRun = dryRun;
    }

    /// <summary>
    /// The user ID is ignored here; the plug-in sends it with the hits that follow.
    /// </summary>
    public void SetUserIDOverride(string userId)
    {
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Hit("event " + builder.Category + " / " + builder.Action + " / " + builder.Label);
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        Hit("transaction " + transID + " / " + affiliation + " / " + revenue + " " + currencyCode);
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode)
    {
        Hit("item " + transID + " / " + name + " / " + price + " " + currencyCode + " x" + quantity);
    }

    private void Hit(string hit)
    {
        Debug.Log("GA: " + hit + (dryRun ? " (dry run)" : string.Empty));
        if (!dryRun)
        {
            Hits.Add(hit);
        }
    }
}

public class EventHitBuilder
{
    public string Category { get; private set; }
    public string Action { get; private set; }
    public string Label { get; private set; }

    public EventHitBuilder SetEventCategory(string category)
    {
        Category = category;
        return this;
    }

    public EventHitBuilder SetEventAction(string action)
    {
        Action = action;
        return this;
    }

    public EventHitBuilder SetEventLabel(string label)
    {
        Label = label;
        return this;
    }

    /// <summary>
    /// The dimension is dropped here, whereas the plug-in's builder keeps it and sends it with the
    /// hit.
    /// </summary>
    public EventHitBuilder SetCustomDimension(int index, string value)
    {
        return this;
    }
}
