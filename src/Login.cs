/*
 * Login screen controller. Start registers the public handlers below for the engine's outgoing
 * events. The buttons push createAccount, login or reloginBaseapp into the engine with fireIn, and
 * each callback writes one status line to Log. A successful login goes on to ReqJoinLobby on the
 * player Account.
 */
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System;
using Event = KBEngine.Event;

public class Login : MonoBehaviour {
    public Text Log;
    public InputField PasswordField;
    public InputField IdField;

    private void Start() {
        InstallEvents();
    }

    /// <summary>
    /// Each call pairs an event name with the name of a method on this object, so every string here
    /// must match a public method below or that event goes unhandled.
    /// </summary>
    private void InstallEvents() {
        Event.registerOut("onCreateAccountResult", this, "onCreateAccountResult");
        Event.registerOut("onLoginFailed", this, "onLoginFailed");
        Event.registerOut("onVersionNotMatch", this, "onVersionNotMatch");
        Event.registerOut("onScriptVersionNotMatch", this, "onScriptVersionNotMatch");
        Event.registerOut("onLoginBaseappFailed", this, "onLoginBaseappFailed");
        Event.registerOut("onLoginSuccessfully", this, "onLoginSuccessfully");
        Event.registerOut("onLoginBaseapp", this, "onLoginBaseapp");
        Event.registerOut("onConnectStatus", this, "onConnectStatus");
        Event.registerOut("Loginapp_importClientMessages", this, "Loginapp_importClientMessages");
        Event.registerOut("Baseapp_importClientMessages", this, "Baseapp_importClientMessages");
        Event.registerOut("Baseapp_importClientEntityDef", this, "Baseapp_importClientEntityDef");
    }

    public void ChangeAccount(int value) {
        // 97 is the character code of 'a', so value 0 sets both fields to "a", 1 to "b", and so
        // on; ID and password always get the same letter.
        IdField.text = Convert.ToChar(97 + value).ToString();
        PasswordField.text = Convert.ToChar(97 + value).ToString();
    }

    /// <summary>
    /// Same body as ChangeAccount: only the two fields change, and no server choice is made here.
    /// </summary>
    public void ChangeServer(int value) {
        IdField.text = Convert.ToChar(97 + value).ToString();
        PasswordField.text = Convert.ToChar(97 + value).ToString();
    }

    public void SignUp() {
        // The reply comes back through onCreateAccountResult, registered in InstallEvents.
        Event.fireIn("createAccount", IdField.text, PasswordField.text, Encoding.UTF8.GetBytes("kbengine_unity3d_demo"));
    }

    /*
      服务端返回创建账号结果
      retcode:
      SERVER_ERR_OP_FAILED：操作失败。
      SERVER_ERR_NAME：名称错误。
      SERVER_ERR_PASSWORD：密码错误。
      SERVER_ERR_ACCOUNT_CREATE_DENY：账号创建被拒绝。
      SERVER_ERR_ACCOUNT_IS_ONLINE：账号已经在线。
    */
    public void onCreateAccountResult(UInt16 retcode, byte[] datas) {
        // Zero means success; any other code is turned into readable text by serverErr and ends
        // the handler.
        if (retcode != 0) {
            Log.text = "Sign up Error! error=" + KBEngineApp.app.serverErr(retcode);
            return;
        }

        // Only the message differs: an ID that passes validEmail also gets a reminder to activate
        // the address.
        if (KBEngineApp.validEmail(IdField.text)) {
            Log.text = "Sign up successfully! Please activate your Email!";
        } else {
            Log.text = "Sign up successfully!";
        }
    }

    public void onLogin() {
        Log.text = "Please wait...";

        // If a player entity already exists, the earlier session is resumed with reloginBaseapp
        // instead of a fresh login. The app is checked first so that a missing app does not throw
        // on player().
        if (KBEngineApp.app != null && KBEngineApp.app.player() != null) {
            Event.fireIn("reloginBaseapp");
            return;
        }

        // Otherwise a full login starts with the fields' text and a fixed byte payload; progress
        // comes back through the registered callbacks.
        Event.fireIn("login", IdField.text, PasswordField.text, Encoding.UTF8.GetBytes("2016.6.27"));
    }

    /// <summary>
    /// Only failure is shown; after a good connection, "Please wait..." stays until a later
    /// callback replaces it.
    /// </summary>
    public void onConnectStatus(bool success) {
        if (!success) {
            Log.text = "Connect ServerFail";
        }
    }

    /*
      服务端登录appdPass回来的错误码
      SERVER_ERR_OP_FAILED:操作失败
      SERVER_ERR_BUSY:系统繁忙，操作失败
      SERVER_ERR_SRC_PARENT_ACCOUNT_NOT_ACTIVATED:身份证父账号未激活
      SERVER_ERR_NAME：名称错误
      SERVER_ERR_PASSWORD：密码错误
      SERVER_ERR_ACCOUNT_IS_ONLINE：账号已在线
      SERVER_ERR_ACCOUNT_IS_OFFLINE:账号已离线
      SERVER_ERR_ACCOUNT_NOT_ACTIVATED：账号未被激活
      SERVER_ERR_ACCOUNT_LOCK：账号被锁定
      SERVER_ERR_ACCOUNT_DEADLINE：账号被截止
      SERVER_ERR_ACCOUNT_NOT_AVAILABLE:账号不可用
      SERVER_ERR_ACCOUNT_ALREADY_EXIST：账号已存在
      SERVER_ERR_ACCOUNT_NOT_FOUND：账号未找到
      SERVER_ERR_ACCOUNT_MULTI_LOGIN：账号多次登录
      SERVER_ERR_VERSION：客户端版本不正确
      SERVER_ERR_PROTO：客户端协议不正确
      SERVER_ERR_NPS：发送的数据过多
    */
    public void onLoginFailed(UInt16 failedcode) {
        Log.text = "Login Failed, Error:" + KBEngineApp.app.serverErr(failedcode) + "!";
    }

    /*
     服务端版本与客户端版本不匹配
    */
    public void onVersionNotMatch(string verInfo, string serVerInfo) {
        Log.text = "与服务端版本(" + serVerInfo + ")不匹配, 当前版本(" + verInfo + ")!";
    }

    /*
         服务端脚本版本与客户端版本不匹配
    */
    public void onScriptVersionNotMatch(string verInfo, string serVerInfo) {
        Log.text = "与服务端脚本版本(" + serVerInfo + ")不匹配, 当前版本(" + verInfo + ")!";
    }

    /*
      底层流程：loginapp登录成功之后，会将网关地址下发到客户端，客户端goto网关进行挤号登录，这个回调就是挤号登录失败的错误通知
      服务端登录baseapp回来的错误码
      SERVER_ERR_OP_FAILED：操作失败。
      SERVER_ERR_VERSION：客户端版本不正确。
      SERVER_ERR_SESSION_KEY：session key 错误。
      SERVER_ERR_ACCOUNT_OFFLINE：账号已经离线。
      SERVER_ERR_NPS：发送的数据过多。
    */
    public void onLoginBaseappFailed(UInt16 failedcode) {
        Log.text = "Login Baseapp Failed, Error:" + KBEngineApp.app.serverErr(failedcode) + "!";
    }

    /*
     底层流程：根据loginapp下发的网关地址，客户端goto网关表示即将进行挤号登录
    */
    public void onLoginBaseapp() {
        Log.text = "Login Baseapp...";
    }

    /*
    底层流程：客户端通过了网关的挤号登录逻辑，会调用到这里
    引擎底层会根据客户端登录网关时发过去的账号密码，自动调用Account的初始化函数
    客户端可以根据服务端BaseAvtar传回来的ID来识别自己是谁，如果是自己，则实例化一个操控实体
    */
    public void onLoginSuccessfully(UInt64 rndUUID, Int32 eid, Account accountEntity) {
        // The lobby request goes to the current player cast to Account, not to the accountEntity
        // argument.
        Log.text = "Login Success";
        (KBEngineApp.app.player() as Account).ReqJoinLobby();
    }

    /*
     底层流程：引擎开始建立客户端通讯协议之前调用
    */
    public void Loginapp_importClientMessages() {
        // This handler and the two below only report setup progress in Log.
        Log.text = "请求建立登录通信协议...";
    }

    public void Baseapp_importClientMessages() {
        Log.text = "请求建立网关通信协议...";
    }

    public void Baseapp_importClientEntityDef() {
        Log.text = "请求导入脚本...";
    }
}
