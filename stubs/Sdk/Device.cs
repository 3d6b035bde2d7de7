// Stand-in for the device and publisher services (IOSSDKManager, SDKManager, ServerData,
// AldeniaManager and its UIInf). iOS dialogs answer the button index set here ("0" unless a test
// sets another), server parameters are the ones set here, and what the game asks for is kept.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IOSSDKManager
{
    public static IOSSDKManager instance = new IOSSDKManager();

    public string alertAnswer = "0";
    public string lastAlertTitle;
    public string lastCommentCount;
    public int notificationChecks;

    public void CheckNotificationStatus()
    {
        notificationChecks++;
        Debug.Log("ios: notification status checked");
    }

    public void ShowCommentView(string count)
    {
        lastCommentCount = count;
        Debug.Log("ios: review view asked, count " + count);
    }

    public void ShowIOSAlertView(string title, string message, string ok, string cancel, Action<string> callback)
    {
        lastAlertTitle = title;
        Debug.Log("ios: alert " + title + " answered " + alertAnswer);
        callback(alertAnswer);
    }
}

public class SDKManager
{
    public static SDKManager instance = new SDKManager();

    public string scriptDefineSymbol = "android";
}

public static class ServerData
{
    public static readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

    public static string GetStringParam(string key, string defaultValue)
    {
        return parameters.TryGetValue(key, out string value) ? value : defaultValue;
    }
}

public class AldeniaManager
{
    public static AldeniaManager instance = new AldeniaManager();

    public UIInf uiInf;

    public void RegisterUIInf(UIInf inf)
    {
        uiInf = inf;
    }
}

/// <summary>What the SDK side may ask of the game's UI.</summary>
public interface UIInf
{
    void ShowAlertTip(string message);
    void ShowPanel(string panelName, int depth = 0);
    GameObject getPanel(string panelName);
    void showNotePanel(NOTE_FROM from, NOTE_REASON reason, string data = "");
}

public enum NOTE_FROM
{
}

public enum NOTE_REASON
{
}
