/*
 * Shows the localized new-client message box with code appended to its text, and an OK button that
 * only closes it.
 */
using UnityEngine;

public class Login
{
    /// <summary>
    /// 提示下载新客户端
    /// </summary>
    public static void ShowDownloadNewClientMsgbox(string code)
    {
        Global.ShowMessageBox(Localization.Get("NewClientTitle"), Localization.Get("DownloadNewClient") + code, Localization.Get("OK"), null);
    }
}
