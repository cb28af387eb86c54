/*
 * UI script for logging in again. It listens for connection and login results from the KBEngine
 * client, shows each as text, and on success asks the player's account to join the lobby.
 */
using System;
using UnityEngine;
using KBEngine;
using System.Text;
using UnityEngine.UI;

/// <summary>
/// 重登录脚本
/// </summary>
public class ReLogin : MonoBehaviour
{
    public Text Message;
    void Awake()
    {
        // Handlers are bound by method name, so renaming these methods breaks the wiring;
        // OnDestroy removes all of them.
        KBEngine.Event.registerOut("onConnectStatus", this, "onConnectStatus");
        KBEngine.Event.registerOut("onLoginFailed", this, "onLoginFailed");
        KBEngine.Event.registerOut("onLoginSuccessfully", this, "onLoginSuccessfully");
    }

    void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    /// <summary>
    /// 连接状态回调
    /// </summary>
    /// <param name="status"></param>
    public void onConnectStatus(bool status)
    {
        if (status)
            Message.text = "Connect Success!";
        else
            Message.text = "Connect Fail!";
    }

    /// <summary>
    /// 登录失败回调
    /// </summary>
    /// <param name="failedcode"></param>
    public void onLoginFailed(UInt16 failedcode)
    {
        if (failedcode == 20)
        {
            // For this code the server's extra data bytes are appended as ASCII text.
            Message.text = "Login Failed, Error=" + KBEngineApp.app.serverErr(failedcode) + ", " + Encoding.ASCII.GetString(KBEngineApp.app.serverdatas());
        }
        else
        {
            Message.text = "Login Failed, Error=" + KBEngineApp.app.serverErr(failedcode);
        }
    }

    /// <summary>
    /// 登录成功回调
    /// </summary>
    /// <param name="rndUUID"></param>
    /// <param name="eid"></param>
    /// <param name="accountEntity"></param>
    public void onLoginSuccessfully(UInt64 rndUUID, Int32 eid, KBEngine.Account accountEntity)
    {
        Message.text = "Login Successfully!";
        // Uses the player entity from the app rather than the accountEntity argument.
        Entity entity = KBEngineApp.app.player();
        if (entity is KBEngine.Account)
            (entity as KBEngine.Account).ReqJoinLobby();//登录成功进入匹配大厅
    }

    /// <summary>
    /// 登录按钮
    /// </summary>
    public void OnLogin ()    {
        Message.text = "Please wait...";
        // Sends the stored username and password with a fixed UTF-8 byte payload as the login
        // data.
        KBEngine.Event.fireIn("login", new object[] { KBEngineApp.app.username, KBEngineApp.app.password, System.Text.Encoding.UTF8.GetBytes("2016.6.27") });
    }
}
