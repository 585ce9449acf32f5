// Stand-in for the analytics plug-in's Android bridge: no analytics service is reached; each call
// is written to the log with its event name and attributes.
using System.Collections.Generic;
using UnityEngine;

public static class LocalyticsAndroid
{
    public static void startSession(string apiKey, string[] customDimensions)
    {
        Log("startSession", apiKey, customDimensions == null ? "" : " [" + string.Join(", ", customDimensions) + "]");
    }

    public static void tagEvent(string eventName)
    {
        Log("tagEvent", eventName, "");
    }

    public static void tagEventWithAttributes(string eventName, Dictionary<string, string> attributes)
    {
        Log("tagEventWithAttributes", eventName, Attributes(attributes));
    }

    public static void tagEventWithAttributesAndReportAttributes(string eventName, Dictionary<string, string> attributes,
        List<string> customDimensions, long valueIncrease)
    {
        Log("tagEventWithAttributesAndReportAttributes", eventName, Attributes(attributes)
            + (customDimensions == null ? "" : " [" + string.Join(", ", customDimensions) + "]") + " +" + valueIncrease);
    }

    public static void setLoggingEnabled(bool shouldEnable)
    {
        // The flag changes nothing here: every call is logged either way, while the real bridge
        // switches the SDK's own logging.
        Log("setLoggingEnabled", shouldEnable.ToString(), "");
    }

    static string Attributes(Dictionary<string, string> attributes)
    {
        if (attributes == null) return "";
        var pairs = new List<string>();
        foreach (var pair in attributes) pairs.Add(pair.Key + "=" + pair.Value);
        return " {" + string.Join(", ", pairs) + "}";
    }

    static void Log(string call, string subject, string details)
    {
        Debug.Log("Analytics " + call + ": " + subject + details);
    }
}
