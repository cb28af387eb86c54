/*
 * Drives the client's login flow on top of KBEMain. It reads the server address from PlayerPrefs,
 * subscribes to the networking library's outbound events, and, once the engine is initialised,
 * picks a sign-in route by platform. Android tries Google Play Games and reads credentials from a
 * cloud save. iOS derives credentials from the Game Center player id. Every failure, and every
 * other platform, falls back to a guest account kept in PlayerPrefs. All routes end in Login,
 * which fires the engine's "login" event; replies come back through the registered handlers, which
 * either load the next scene or open the disconnect window.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using LitJson;
using KBEngine;
using GameDefination;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class Client : KBEMain
{
    /// <summary>
    /// Names the cloud save slot that holds the bound account's credentials as JSON.
    /// </summary>
    private const string SAVE_NAME = "Account";
    /// <summary>
    /// HMAC key used by GeneratePassword; changing it changes every derived Game Center password,
    /// so existing accounts created that way would no longer match.
    /// </summary>
    private const string PASSWORD_KEY = "<password-key>";

    /// <summary>
    /// Assigned in Awake, so it refers to whichever Client woke last.
    /// </summary>
    public static Client instance;

    [SerializeField]
    private DisconnectWinddow disconnectedWindow;
    [SerializeField]
    private YesNoWindow yesNoWindow;

    protected override void Awake()
    {
        instance = this;
        // Logo.Awake writes ServerIp before loading the Login scene; it is read before base.Awake
        // so the value is in place when the base initialisation runs.
        ip = PlayerPrefs.GetString("ServerIp");
        base.Awake();
    }

    public override void installEvents()
    {
        base.installEvents();
        // Each registerOut binds an event name to a method of this object by the method's name
        // string, so renaming a handler breaks its binding without a compile error; "LoadScence"
        // is the event name as given and maps to LoadScene.
        KBEngine.Event.registerOut("LoadScence", this, "LoadScene");
        KBEngine.Event.registerOut("onDisconnected", this, "onDisconnected");
        KBEngine.Event.registerOut("onConnectionState", this, "onConnectionState");
        KBEngine.Event.registerOut("onCreateAccountResult", this, "onCreateAccountResult");
        KBEngine.Event.registerOut("onLoginFailed", this, "onLoginFailed");
        KBEngine.Event.registerOut("onVersionNotMatch", this, "onVersionNotMatch");
        KBEngine.Event.registerOut("onScriptVersionNotMatch", this, "onScriptVersionNotMatch");
        KBEngine.Event.registerOut("onLoginBaseappFailed", this, "onLoginBaseappFailed");
    }

    /// <summary>
    /// Only a lost connection (state false) is handled; a successful connect does nothing here.
    /// </summary>
    public void onConnectionState(bool state)
    {
        if (!state)
        {
            onDisconnected();
        }
    }

    public override void initKBEngine()
    {
        // SignIn runs only after the base initialisation, because Login fires an engine event.
        base.initKBEngine();
        KBEngineApp.app.clientScriptVersion = "1.0.0";
        SignIn();
    }

    public void LoadScene()
    {
        // A missing or 0 HasTraining value sends the player to the tutorial; Logo resets it to 0
        // when it wipes the account.
        if (PlayerPrefs.GetInt("HasTraining", 0) == 0)
        {
            SceneManager.LoadScene("Tutorial");
        }
        else
        {
            SceneManager.LoadScene("Loading");
        }
        Destroy(GameObject.Find("Logo"));
    }

    public void onDisconnected()
    {
        disconnectedWindow.Open("警告 !", "無法連接伺服器...\n請確認當前設備網絡狀態", "重新連線");
    }

    public void onCreateAccountResult(UInt16 retcode, byte[] datas)
    {
        // A zero retcode is success and needs no window here.
        if (retcode != 0)
        {
            disconnectedWindow.Open("警告 !", "註冊失敗 !\n" + KBEngineApp.app.serverErr(retcode), "重新連線");
            return;
        }
    }

    public void onLoginFailed(UInt16 failedcode)
    {
        // serverErr turns the numeric code into text that is appended to the message.
        disconnectedWindow.Open("登入失敗 !", "登入伺服器錯誤 !...\n" + KBEngineApp.app.serverErr(failedcode), "重新登入");
    }

    public void onVersionNotMatch(string verInfo, string serVerInfo)
    {
        disconnectedWindow.Open("版本錯誤 !", "与伺服器不匹配 !...\n" + verInfo.ToString(), "重新連線");
    }

    public void onScriptVersionNotMatch(string verInfo, string serVerInfo)
    {
        disconnectedWindow.Open("版本錯誤 !", "与伺服器腳本不匹配 !...\n" + verInfo.ToString(), "重新連線");
        print(verInfo);
        print(serVerInfo);
    }

    public void onLoginBaseappFailed(UInt16 failedcode)
    {
        disconnectedWindow.Open("登入失敗 !", "登入遊戲伺服器錯誤 !...\n" + KBEngineApp.app.serverErr(failedcode), "重新登入");
    }

    /// <summary>
    /// Sign In to Play.
    /// </summary>
    public void SignIn()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                {
                    GoogleSignIn();
                    break;
                }
            case RuntimePlatform.IPhonePlayer:
                {
                    IPhoneSignIn();
                    break;
                }
            default:
                {
                    GuestSignIn();
                    break;
                }
        }
    }
    #region GooglePlay

    private void GoogleSignIn()
    {
        // Saved games must be enabled in the configuration before the SavedGame API used in the
        // callback can be called.
        PlayGamesClientConfiguration config =
            new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .Build();

        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();           //login google play

        // The callback checks IsAuthenticated rather than the success argument; any
        // unauthenticated outcome falls back to the guest account.
        PlayGamesPlatform.Instance.Authenticate((bool success) =>
        {
            if (PlayGamesPlatform.Instance.IsAuthenticated())
            {
                Debug.LogError("Start Google Login...");
                // The third argument is the prefetch flag; it makes ResolveConflict receive both
                // copies' bytes, and OnSaveGameOpen runs once the slot is open.
                PlayGamesPlatform.Instance.SavedGame.OpenWithManualConflictResolution(
                    SAVE_NAME,
                    DataSource.ReadCacheOrNetwork,
                    true,
                    ResolveConflict,
                    OnSaveGameOpen);

            }
            else
            {
                GuestSignIn();
            }
        });
    }


    private void OnSaveGameOpen(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        // A save that did not open has nothing to read; the guest account logs in instead.
        if (status != SavedGameRequestStatus.Success)
        {
            GuestSignIn();
            return;
        }
        // The read is asynchronous. Non-empty data means an account is already bound to this Play
        // account; empty data means a fresh slot, to which the current guest account can be bound.
        PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, (SavedGameRequestStatus readStatus, byte[] databytes) =>
            {
                if (readStatus == SavedGameRequestStatus.Success)
                {
                    if (databytes != null && databytes.Length > 0)
                    {
                        // The save holds ASCII JSON with AccountID and AccountPW keys, the same
                        // shape the CommitUpdate below writes.
                        string jsonString = Encoding.ASCII.GetString(databytes);
                        var accountData = JsonMapper.ToObject<JsonData>(jsonString);
                        // With no local AccountID the cloud account is used at once; otherwise the
                        // player must choose, because switching deletes the local guest
                        // credentials.
                        if (string.IsNullOrEmpty(PlayerPrefs.GetString("AccountID")))                //first install
                        {
                            Login(accountData["AccountID"].ToString(), accountData["AccountPW"].ToString());
                        }
                        else                                                                        //current playing
                        {
                            yesNoWindow.gameObject.SetActive(true);
                            yesNoWindow.SetContext("偵測到Play帳號，是否要切換登入?\n<color=Red> 現有的遊戲進度將會失去！</color>");
                            yesNoWindow.YesEvent.AddListener(() =>
                            {
                                RemoveGuestAccount();
                                Login(accountData["AccountID"].ToString(), accountData["AccountPW"].ToString());
                            });
                            yesNoWindow.NoEvent.AddListener(() =>
                            {
                                GuestSignIn();
                            });
                        }
                    }
                    else
                    {
                        // An empty slot makes sure a guest account exists, then offers to bind it
                        // by writing its credentials into the cloud save.
                        JsonData accountData = new JsonData();
                        string accountId;
                        string password;

                        if (string.IsNullOrEmpty(PlayerPrefs.GetString("AccountID")))
                        {
                            CreateGuestAccount();
                        }

                        yesNoWindow.gameObject.SetActive(true);
                        yesNoWindow.SetContext("偵測到Play帳號，是否要綁定帳號?\n<color=Green> 綁定帳號將可以保存遊戲進度。</color>");
                        yesNoWindow.YesEvent.AddListener(() =>
                        {
                            // Credentials are read when Yes is pressed. RemoveGuestAccount then
                            // clears the local keys, so later launches find no AccountID and log
                            // in straight from the cloud save.
                            accountData["AccountID"] = accountId = PlayerPrefs.GetString("AccountID");
                            accountData["AccountPW"] = password = PlayerPrefs.GetString("AccountPW");
                            RemoveGuestAccount();

                            PlayGamesPlatform.Instance.SavedGame.CommitUpdate(
                                     game,
                                     new SavedGameMetadataUpdate.Builder().Build(),
                                     Encoding.ASCII.GetBytes(accountData.ToJson()),
                                     OnSavedGameWritten);
                            // Uses the captured locals, because PlayerPrefs no longer holds the
                            // credentials at this point.
                            Login(accountId, password);

                        });
                        yesNoWindow.NoEvent.AddListener(() =>
                        {
                            GuestSignIn();
                        });
                    }
                }
                else
                {
                    Debug.LogError("OnSaveGameOpen Fail, use guest account to login.");
                    Debug.LogError(readStatus.ToString());
                    GuestSignIn();
                }
            });
    }

    private void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            print("Save Game Success!");
        }
        else
        {
            Debug.LogError("OnSavedGameWritten Fail.");
        }
    }

    /// <summary>
    /// Keeps the original copy unless its data is null, in which case the unmerged copy wins; the
    /// contents are never merged.
    /// </summary>
    private void ResolveConflict(IConflictResolver resolver, ISavedGameMetadata original,
                                    byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        if (originalData == null)
        {
            resolver.ChooseMetadata(unmerged);
        }
        else
        {
            resolver.ChooseMetadata(original);
        }
    }

    #endregion

    private void IPhoneSignIn()
    {
        UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.LogError("Start IPhone Login...");
                // The Game Center id is the account name and its HMAC is the password, so the same
                // player gets the same credentials on any device.
                string accountId = Social.Active.localUser.id;
                string password = GeneratePassword(accountId);
                Login(accountId, password);
            }
            else
            {
                GuestSignIn();
            }
        });
    }

    /// <summary>
    /// Reuses the stored guest credentials and creates them only on first use; they persist until
    /// RemoveGuestAccount runs or Logo clears AccountID.
    /// </summary>
    private void GuestSignIn()
    {
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("AccountID")))
        {
            CreateGuestAccount();
        }
        string accountId = PlayerPrefs.GetString("AccountID");
        string password = PlayerPrefs.GetString("AccountPW");
        Login(accountId, password);
    }

    private void CreateGuestAccount()
    {
        // Two independent GUIDs in "N" format, each 32 hex digits with no hyphens.
        PlayerPrefs.SetString("AccountID", Guid.NewGuid().ToString("N"));
        PlayerPrefs.SetString("AccountPW", Guid.NewGuid().ToString("N"));
    }

    private void RemoveGuestAccount()
    {
        PlayerPrefs.DeleteKey("AccountID");
        PlayerPrefs.DeleteKey("AccountPW");
    }

    private void Login(string accountId, string password)
    {
        // The third argument is a fixed byte payload encoded as UTF-8.
        KBEngine.Event.fireIn("login", accountId, password, Encoding.UTF8.GetBytes("2016.6.27"));
    }

    /// <summary>
    /// HMAC-MD5 yields 16 bytes, each written as two lowercase hex characters, so the result is
    /// always 32 characters long.
    /// </summary>
    private string GeneratePassword(string sourceString)
    {
        var sb = new StringBuilder();
        using (HMACMD5 md5Hasher = new HMACMD5(Encoding.UTF8.GetBytes(PASSWORD_KEY)))
        {
            byte[] targethashs = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(sourceString));
            for (var i = 0; i < targethashs.Length; i++)
            {
                sb.Append(targethashs[i].ToString("x2"));
            }
        }
        return sb.ToString();
    }
}
