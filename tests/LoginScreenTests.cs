/*
 * Drives the login and re-login screens through the recorded server. Each test presses a screen's
 * button, checks the text shown at once and the request sent, then advances frames and checks the
 * text the reply produces. KBEMain is put before each screen, and the re-login tests rely on
 * KBEngineApp.app existing after it. Engine events fired through Event.fireOut appear in the same
 * text field.
 */
using System.Text;
using KBEngine;
using UnityEngine;
using Xunit;
using Event = KBEngine.Event;

public class LoginScreenTests : GameTest
{
    private readonly Login login;

    public LoginScreenTests()
    {
        Put<KBEMain>();
        login = Put<Login>();
        // One frame lets the screen start before any test presses a button.
        Frames();
    }

    [Fact]
    public void PresetAccountLogsInAndJoinsTheLobby()
    {
        // Preset account 1 sends "b" as both name and password, as the first two login arguments
        // show.
        login.ChangeAccount(1);
        login.onLogin();
        Assert.Equal("Please wait...", login.Log.text);
        Assert.Equal(new object[] { "b", "b" }, Calls("login")[0].Args[..2]);
        Frames();
        Assert.Equal("Login Success", login.Log.text);
        Assert.Single(Calls("reqJoinLobby"));

        // A second login reuses the session: it sends reloginBaseapp and no new login call.
        login.onLogin();
        Frames();
        Assert.Single(Calls("login"));
        Assert.Single(Calls("reloginBaseapp"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SignUpShowsItsResult()
    {
        login.ChangeServer(1);
        login.SignUp();
        // The third argument is the client data, sent as UTF-8 bytes.
        var sent = Calls("createAccount")[0].Args;
        Assert.Equal(new object[] { "b", "b" }, sent[..2]);
        Assert.Equal("kbengine_unity3d_demo", Encoding.UTF8.GetString((byte[])sent[2]));
        Frames();
        Assert.Equal("Sign up successfully!", login.Log.text);

        // An email-style id changes the success text to ask for activation.
        login.IdField.text = "ann@example.com";
        login.SignUp();
        Frames();
        Assert.Equal("Sign up successfully! Please activate your Email!", login.Log.text);

        // Code 7 appears in the text as its server error name.
        Server.CreateAccountCode = 7;
        login.SignUp();
        Frames();
        Assert.Equal("Sign up Error! error=SERVER_ERR_ACCOUNT_CREATE_FAILED", login.Log.text);
    }

    [Fact]
    public void FailedLoginAndEngineMessagesShowTheirTexts()
    {
        // Failure code 4 shows as SERVER_ERR_NAME_PASSWORD, and no lobby request follows.
        Server.LoginFailCode = 4;
        login.ChangeAccount(0);
        login.onLogin();
        Frames();
        Assert.Equal("Login Failed, Error:SERVER_ERR_NAME_PASSWORD!", login.Log.text);
        Assert.Empty(Calls("reqJoinLobby"));

        (string name, object[] args, string text)[] messages =
        {
            ("onVersionNotMatch", new object[] { "1.0", "2.0" }, "与服务端版本(2.0)不匹配, 当前版本(1.0)!"),
            ("onScriptVersionNotMatch", new object[] { "1.0", "2.0" }, "与服务端脚本版本(2.0)不匹配, 当前版本(1.0)!"),
            ("onLoginBaseappFailed", new object[] { (ushort)8 }, "Login Baseapp Failed, Error:SERVER_ERR_BUSY!"),
            ("onLoginBaseapp", new object[0], "Login Baseapp..."),
            ("onConnectStatus", new object[] { false }, "Connect ServerFail"),
            ("Loginapp_importClientMessages", new object[0], "请求建立登录通信协议..."),
            ("Baseapp_importClientMessages", new object[0], "请求建立网关通信协议..."),
            ("Baseapp_importClientEntityDef", new object[0], "请求导入脚本..."),
        };
        // Each event's text replaces the previous one after a frame, so every message is checked
        // right after its own event.
        foreach (var m in messages)
        {
            Event.fireOut(m.name, m.args);
            Frames();
            Assert.Equal(m.text, login.Log.text);
        }
    }
}

public class ReLoginScreenTests : GameTest
{
    private readonly ReLogin relogin;

    public ReLoginScreenTests()
    {
        Put<KBEMain>();
        // ReLogin sends the account stored on the app, not anything typed on the screen.
        KBEngineApp.app.username = "ann";
        KBEngineApp.app.password = "secret";
        relogin = Put<ReLogin>();
    }

    [Fact]
    public void ReLoginSendsTheAppsAccountAndJoinsTheLobby()
    {
        relogin.OnLogin();
        Assert.Equal("Please wait...", relogin.Message.text);
        Assert.Equal(new object[] { "ann", "secret" }, Calls("login")[0].Args[..2]);
        // Two frames pass before the success text appears, where the first screen needed one.
        Frames(2);
        Assert.Equal("Login Successfully!", relogin.Message.text);
        Assert.Single(Calls("reqJoinLobby"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ConnectAndLoginFailuresShowTheirTexts()
    {
        // With the server unreachable, the connect step fails and no login result follows.
        Server.Reachable = false;
        relogin.OnLogin();
        Frames();
        Assert.Equal("Connect Fail!", relogin.Message.text);

        Server.Reachable = true;
        Server.LoginFailCode = 4;
        relogin.OnLogin();
        Frames();
        Assert.Equal("Login Failed, Error=SERVER_ERR_NAME_PASSWORD", relogin.Message.text);

        Server.LoginFailCode = 20;
        // For code 20, the server's extra bytes, read as ASCII, are appended after the error name.
        Server.ServerDatas = Encoding.ASCII.GetBytes("back at 9");
        relogin.OnLogin();
        Frames();
        Assert.Equal("Login Failed, Error=SERVER_ERR_SRV_STARTING, back at 9", relogin.Message.text);

        Server.LoginFailCode = 0;
        // A successful connect event alone shows its text but does not join the lobby.
        Event.fireOut("onConnectStatus", true);
        Frames();
        Assert.Equal("Connect Success!", relogin.Message.text);
        Assert.Empty(Calls("reqJoinLobby"));
    }
}
