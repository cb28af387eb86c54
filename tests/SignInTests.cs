/*
 * Runs the Login scene's Client through its sign-in paths against a scripted server. These are
 * guest accounts kept in PlayerPrefs, Google Play saves on Android, Game Center users on iPhone,
 * and the error and disconnect windows. Each test first sets the platform, PlayerPrefs and server
 * switches. SignIn then builds the Client and plays frames, and the login calls show which id and
 * password were used. PlayLobbyServer answers the time and join requests so a sign-in can reach
 * the next scene, and Window, YesNo and Texts read the Client's two windows through private
 * fields.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using GooglePlayGames;
using KBEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SignInTests : GameTest
{
    /// <summary>
    /// The generated guest id and password, and the password derived for Game Center, are all 32
    /// lowercase hex digits.
    /// </summary>
    private static readonly Regex Hex32 = new Regex("^[0-9a-f]{32}$");

    /// <summary>The server answers reqServerTime with t and reqJoin with the lobby player.</summary>
    private static void PlayLobbyServer(double t)
    {
        // The handler stays on Server.OnCall for the rest of the test. Its replies are posted
        // rather than made inside the handler.
        Server.OnCall += call =>
        {
            if (call.Method == "reqServerTime")
            {
                Server.Post(() => Server.Call(call.Entity, "OnServerTime", t));
            }
            else if (call.Method == "reqJoin")
            {
                Server.Post(() => LobbyPlayer());
            }
        };
    }

    /// <summary>The Login scene's Client with its two windows, hidden, and the frames that sign in.</summary>
    private static Client SignIn()
    {
        var go = new GameObject("Client");
        // The Client is added while its object is inactive. Unity then starts it only on
        // activation, after its windows are prepared.
        go.SetActive(false);
        var client = go.AddComponent<Client>();
        foreach (var window in new Window[] { Window(client), YesNo(client) })
        {
            // Each window gets a child named Window, loses its open and close audio, and starts
            // hidden, so activeSelf shows whether the Client opened it.
            new GameObject("Window").transform.SetParent(window.transform, false);
            window.OpenAudio = window.CloseAudio = null;
            window.gameObject.SetActive(false);
        }
        go.SetActive(true);
        Frames(5);
        return client;
    }

    private static DisconnectWinddow Window(Client client)
    {
        return Field<DisconnectWinddow>(client, "disconnectedWindow");
    }

    private static YesNoWindow YesNo(Client client)
    {
        return Field<YesNoWindow>(client, "yesNoWindow");
    }

    private static string[] Texts(DisconnectWinddow window)
    {
        return new[] { "titleText", "infoText", "buttonText" }.Select(f => Field<Text>(window, f).text).ToArray();
    }

    private static object[] LoginArgs()
    {
        // Returns the arguments of the latest login; it throws if there was none.
        var logins = Calls("login");
        return logins[logins.Count - 1].Args;
    }

    [Fact]
    public void GuestSignInLogsInSetsTheClockJoinsAndLoadsTutorial()
    {
        var logo = new GameObject("Logo");
        // The logo is kept across scene loads; the test then checks that it has been destroyed by
        // the time the Tutorial loads.
        UnityEngine.Object.DontDestroyOnLoad(logo);
        PlayLobbyServer(2000000);
        SignIn();

        // With nothing stored, a guest id and password are generated, kept in PlayerPrefs, and
        // passed as the first two login arguments.
        string id = PlayerPrefs.GetString("AccountID"), pw = PlayerPrefs.GetString("AccountPW");
        Assert.Matches(Hex32, id);
        Assert.Matches(Hex32, pw);
        Assert.Equal(new object[] { id, pw }, LoginArgs()[..2]);
        Assert.Single(Calls("reqServerTime"));
        // The clock must be set from the server's answer to within 5 of it.
        Assert.InRange(ServerTime.Tick, 2000000 - 5, 2000000 + 5);
        Assert.Single(Calls("reqJoin"));
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Assert.True(logo == null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TrainedGuestLoadsLoadingAndASecondSignInReusesTheGuest()
    {
        PlayLobbyServer(2000000);
        // HasTraining set to 1 sends a guest to the Loading scene instead of the Tutorial.
        PlayerPrefs.SetInt("HasTraining", 1);
        SignIn();
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        string id = PlayerPrefs.GetString("AccountID");

        // A second Client signs in with the stored guest, so the id and password match the first
        // login.
        UnityEngine.Object.DestroyImmediate(Client.instance.gameObject);
        SignIn();
        Assert.Equal(2, Calls("login").Count);
        Assert.Equal(id, LoginArgs()[0]);
        Assert.Equal(PlayerPrefs.GetString("AccountPW"), LoginArgs()[1]);
    }

    private static byte[] SavedAccount(string id, string pw)
    {
        // Builds the JSON bytes of a saved account with AccountID and AccountPW.
        return Encoding.ASCII.GetBytes("{\"AccountID\":\"" + id + "\",\"AccountPW\":\"" + pw + "\"}");
    }

    [Fact]
    public void GooglePlaySignedOutOrFirstInstallLogsIn()
    {
        // Android without a Play sign-in falls back to a generated guest kept in PlayerPrefs.
        Application.platform = RuntimePlatform.Android;
        SignIn();
        Assert.Matches(Hex32, (string)LoginArgs()[0]);
        Assert.Equal(PlayerPrefs.GetString("AccountID"), LoginArgs()[0]);

        UnityEngine.Object.DestroyImmediate(Client.instance.gameObject);
        // With no guest stored and a Play save present, the login uses the save's id and password.
        PlayerPrefs.DeleteKey("AccountID");
        PlayGamesPlatform.StandInSignIn();
        PlayGamesPlatform.StandInSave("Account", SavedAccount("play1", "pw1"));
        SignIn();
        Assert.Equal(new object[] { "play1", "pw1" }, LoginArgs()[..2]);
    }

    /// <summary>
    /// With a guest stored, a Play save makes the Client ask first. No login happens until the
    /// question is answered.
    /// </summary>
    private static YesNoWindow PlaySignInWithGuest(byte[] save, string question)
    {
        Application.platform = RuntimePlatform.Android;
        PlayerPrefs.SetString("AccountID", "guest");
        PlayerPrefs.SetString("AccountPW", "guestpw");
        PlayGamesPlatform.StandInSignIn();
        PlayGamesPlatform.StandInSave("Account", save);
        var window = YesNo(SignIn());
        Assert.True(window.gameObject.activeSelf);
        Assert.Contains(question, Field<Text>(window, "contentText").text);
        Assert.Empty(Calls("login"));
        return window;
    }

    private static void Click(YesNoWindow window, string button)
    {
        Field<Button>(window, button).onClick.Invoke();
        Frames(2);
    }

    [Fact]
    public void GooglePlaySaveWithAGuestStoredAsksToSwitch()
    {
        var window = PlaySignInWithGuest(SavedAccount("play1", "pw1"), "是否要切換登入?");
        // Yes logs in with the save, removes the stored guest id and closes the window.
        Click(window, "yesButton");
        Assert.Equal(new object[] { "play1", "pw1" }, LoginArgs()[..2]);
        Assert.False(PlayerPrefs.HasKey("AccountID"));
        Assert.False(window.gameObject.activeSelf);

        // Engine.Reset clears the first half. The helper sets platform, guest and save again.
        Engine.Reset();
        window = PlaySignInWithGuest(SavedAccount("play1", "pw1"), "是否要切換登入?");
        // No keeps the guest, and it logs in exactly once.
        Click(window, "noButton");
        Assert.Single(Calls("login"));
        Assert.Equal(new object[] { "guest", "guestpw" }, LoginArgs()[..2]);
    }

    [Fact]
    public void GooglePlayEmptySaveAsksToBindAndYesWritesTheGuestIntoTheSave()
    {
        // An empty save asks to bind the guest instead.
        var window = PlaySignInWithGuest(new byte[0], "是否要綁定帳號?");
        Click(window, "yesButton");
        Assert.Equal(new object[] { "guest", "guestpw" }, LoginArgs()[..2]);
        // After yes, the save holds the guest's id and password as JSON.
        var saved = LitJson.JsonMapper.ToObject(Encoding.ASCII.GetString(PlayGamesPlatform.StandInSave("Account")));
        Assert.Equal("guest", saved["AccountID"].ToString());
        Assert.Equal("guestpw", saved["AccountPW"].ToString());
    }

    [Fact]
    public void GameCenterUserLogsInWithItsIdAndADerivedPassword()
    {
        Application.platform = RuntimePlatform.IPhonePlayer;
        Social.StandInSignIn("G:1234", "Ann");
        SignIn();
        // The Game Center id is the login name, and the password is 32 hex digits derived without
        // storing a guest.
        Assert.Equal("G:1234", LoginArgs()[0]);
        string pw = (string)LoginArgs()[1];
        Assert.Matches(Hex32, pw);
        Assert.False(PlayerPrefs.HasKey("AccountID"));

        UnityEngine.Object.DestroyImmediate(Client.instance.gameObject);
        // The same id gives the same password on a fresh Client.
        SignIn();
        Assert.Equal(new object[] { "G:1234", pw }, LoginArgs()[..2]);

        UnityEngine.Object.DestroyImmediate(Client.instance.gameObject);
        // A different id gives a different password.
        Social.StandInSignIn("G:5678");
        SignIn();
        Assert.NotEqual(pw, LoginArgs()[1]);

        // After a reset with no Game Center user, the iPhone falls back to a stored guest.
        Engine.Reset();
        Application.platform = RuntimePlatform.IPhonePlayer;
        SignIn();
        Assert.Equal(PlayerPrefs.GetString("AccountID"), LoginArgs()[0]);
        Assert.Matches(Hex32, (string)LoginArgs()[0]);
    }

    [Fact]
    public void LoginErrorsOpenTheWindowAndRefreshConnectGoesBackToLogin()
    {
        // Login code 4 shows as SERVER_ERR_NAME_PASSWORD. The window stays open, and each later
        // event rewrites its three texts.
        Server.LoginFailCode = 4;
        var client = SignIn();
        var window = Window(client);
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal(new[] { "登入失敗 !", "登入伺服器錯誤 !...\nSERVER_ERR_NAME_PASSWORD", "重新登入" }, Texts(window));

        // A version mismatch shows the first of its two arguments.
        KBEngine.Event.fireOut("onVersionNotMatch", "1.0", "2.0");
        Frames();
        Assert.Equal(new[] { "版本錯誤 !", "与伺服器不匹配 !...\n1.0", "重新連線" }, Texts(window));
        KBEngine.Event.fireOut("onScriptVersionNotMatch", "1.0.0", "2.0.0");
        Frames();
        Assert.Equal("与伺服器腳本不匹配 !...\n1.0.0", Texts(window)[1]);
        // Base-app code 8 shows as SERVER_ERR_BUSY, and create-account code 7 shows as
        // SERVER_ERR_ACCOUNT_CREATE_FAILED.
        KBEngine.Event.fireOut("onLoginBaseappFailed", (ushort)8);
        Frames();
        Assert.Equal(new[] { "登入失敗 !", "登入遊戲伺服器錯誤 !...\nSERVER_ERR_BUSY", "重新登入" }, Texts(window));
        KBEngine.Event.fireOut("onCreateAccountResult", (ushort)7, new byte[0]);
        Frames();
        Assert.Equal(new[] { "警告 !", "註冊失敗 !\nSERVER_ERR_ACCOUNT_CREATE_FAILED", "重新連線" }, Texts(window));
        Assert.True(window.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);

        // RefreshConnect destroys the Client, hides the window and loads the Login scene.
        window.RefreshConnect();
        Frames();
        Assert.True(client == null);
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal("Login", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LostConnectionWarns()
    {
        // An unreachable server opens the connection warning.
        Server.Reachable = false;
        var client = SignIn();
        var window = Window(client);
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal(new[] { "警告 !", "無法連接伺服器...\n請確認當前設備網絡狀態", "重新連線" }, Texts(window));

        window.gameObject.SetActive(false);
        // A create-account result of 0 leaves the hidden window closed, while a disconnect opens
        // it again.
        KBEngine.Event.fireOut("onCreateAccountResult", (ushort)0, new byte[0]);
        Frames();
        Assert.False(window.gameObject.activeSelf);
        Server.Disconnect();
        Frames();
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal("警告 !", Texts(window)[0]);
    }
}
