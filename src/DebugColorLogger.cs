/*
 * Prefixes log text with the local time and forwards it to Unity's normal log or error log.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DebugColorLogger
{	
    private static Dictionary<string, string> mTypeColor = new Dictionary<string,string>();
    private static Dictionary<string, int> mColorUsed = new Dictionary<string,int>();
	public static string FormatString(string text)
	{
        // At 9:05:03.042 the text "hi" becomes "(9:05:03.042) hi", with no leading zero on the
        // hour.
        return DateTime.Now.ToString("(H:mm:ss.fff) ") + text;
	}

    public static void Log(object text)
	{
        Debug.Log(FormatString(text.ToString()));
	}

    public static void LogError(object text)
	{
        Debug.LogError(FormatString(text.ToString()));
	}
}
