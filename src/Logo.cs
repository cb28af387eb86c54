/*
 * Sets up the boot scene: caps the screen height at 1280 while keeping the aspect ratio,
 * initialises game data, stores the selected server's address for Client.Awake, optionally wipes
 * the local account, then loads Login.
 */
using UnityEngine;

public class Logo : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private Server server;
    public bool isNewAccount;

    private enum Server
    {
        GeneralAvailability,
        Beta
    }

    private string GetServerIp()
    {
        switch (server)
        {
            case Server.Beta:
                return "203.0.113.10";
            case Server.GeneralAvailability:
                return "game-server.example";
            default:
                return "127.0.0.1";
        }
    }

    void Awake()
    {
        if (Screen.height > 1280)
        {
            // Example: a 1440×2560 screen gives width round(1280 × 0.5625) = 720.
            var width = Mathf.RoundToInt(1280 * (Screen.width / (Screen.height * 1f)));
            Screen.SetResolution(width, 1280, true);
        }

        GameDefination.GameData.Init();
        Application.runInBackground = true;
        Application.targetFrameRate = 60;
        UnityEngine.PlayerPrefs.SetString("ServerIp", GetServerIp());
        if (isNewAccount)
        {
            // Clearing AccountID makes GuestSignIn create a new guest account, and HasTraining 0
            // makes LoadScene open the tutorial.
            UnityEngine.PlayerPrefs.SetString("AccountID", string.Empty);
            UnityEngine.PlayerPrefs.SetInt("HasTraining", 0);
        }
        DontDestroyOnLoad(gameObject);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Login");
    }
}
