/*
 * Static wrapper that forwards session start, event tagging and the logging switch to
 * LocalyticsAndroid, so game code calls only this class and never the Android-side class directly.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Localytics
{
	public static void startSession(string apiKey, string[] customDimensions = null)
	{
		LocalyticsAndroid.startSession(apiKey,customDimensions);
	}

	public static void tagEvent(string eventName, Dictionary<string,string> attributes = null)
	{
		// A null or empty attribute map uses the plain tag call instead of sending an empty
		// dictionary.
		if ( attributes == null || attributes.Count == 0 ) LocalyticsAndroid.tagEvent(eventName);
		else LocalyticsAndroid.tagEventWithAttributes(eventName,attributes);
	}
	
	public static void tagEvent(string eventName, Dictionary<string,string> attributes,
		List<string> customDimensions, long valueIncrease )
	{
		LocalyticsAndroid.tagEventWithAttributesAndReportAttributes(eventName, attributes,
			customDimensions, valueIncrease);
	}
	
	public static void setLoggingEnabled( bool shouldEnable )
	{
		LocalyticsAndroid.setLoggingEnabled( shouldEnable );
	}
}
