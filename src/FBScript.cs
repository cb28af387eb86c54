/*
 * Links the player's account to a Facebook login. Awake caches the player and initialises the SDK,
 * or goes straight on if it is already initialised. If a session is already logged in at that
 * point, the Graph "me" call fetches the user id, and OnBinded fires only when that id matches the
 * one stored on the player. BindFBAccount logs in with read permissions when needed, fetches the
 * id, sends a change request when it differs from the stored id, and then fires OnBinded.
 * AssignLoginFBid fills the shared loginFBid before either callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Facebook.Unity;

public class FBScript : MonoBehaviour
{
    public Text DebugText;

    KBEngine.LobbyAvatar lobbyAvatar;

    [Serializable]
    class PassString : UnityEvent<string> { }
    [SerializeField]
    PassString OnBinded;


    void Awake()
    {
        lobbyAvatar = KBEngine.KBEngineApp.app.player() as KBEngine.LobbyAvatar;
        InitFaceBook();
    }

    void InitFaceBook()
    {
        if (FB.IsInitialized)
        {
            OnInitComplete();
        }
        else
        {
            FB.Init(OnInitComplete, OnHideUnity);
        }
    }

    void OnInitComplete()
    {
        // 标记应用
        FB.ActivateApp();
        if (FB.IsLoggedIn)// 如果已经登录
        {
            AssignLoginFBid(() =>
            {
                if (loginFBid == lobbyAvatar.FBid)
                {
                    OnBinded.Invoke(loginFBid);
                }
            });
        }
    }


    void OnHideUnity(bool isUnityShown)
    {
        // Pauses game time while Facebook hides Unity and resumes it when Unity is shown again.
        Time.timeScale = isUnityShown ? 1 : 0;
    }

    public void BindFBAccount()
    {
        if (FB.IsLoggedIn)
        {
            // Reuses the loginFBid stored by the earlier "me" call instead of fetching it again.
            BindHandle();
        }
        else
        {
            List<string> permissions = new List<string>{ "public_profile", "user_friends" };
            FB.LogInWithReadPermissions(permissions, LoginComplete);
        }
    }

    string loginFBid;

    void LoginComplete(ILoginResult loginResult)
    {
        try
        {
            // A failed login is only printed; neither the bind nor OnBinded runs.
            if (loginResult.Error == null)
            {
                AssignLoginFBid(() =>
                {
                    BindHandle();
                });
            }
            else
            {
                print(loginResult.Error);
            }
        }
        catch (Exception e)
        {
            print(e.ToString());
            print(loginResult.Error);
        }
    }

    void BindHandle()     // 绑定
    {
        // The change request goes out only when the ids differ, but OnBinded fires either way with
        // the login id.
        if (loginFBid != lobbyAvatar.FBid)
        {
            lobbyAvatar.ReqChangeFbid(loginFBid);
        }
        OnBinded.Invoke(loginFBid);
    }
    

    delegate void AssignLoginDelegate();


    void AssignLoginFBid(AssignLoginDelegate assignFinishCallBack)
    {
        // The callback runs only on success. On an error, loginFBid keeps its old value and the
        // caller's continuation is skipped.
        FB.API("me", HttpMethod.GET, (IGraphResult result) =>
        {
            if (result.Error != null)
            {
                print(result.Error);
            }
            else
            {
                loginFBid = result.ResultDictionary["id"].ToString();
                assignFinishCallBack();
            }
        });
    }
}
