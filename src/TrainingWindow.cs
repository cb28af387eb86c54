/*
 * Training menu: Join asks the lobby player for an arena with training flag 1 and closes, and
 * JoinToturial loads the Tutorial scene.
 */
using UnityEngine.SceneManagement;
using KBEngine;

public class TrainingWindow : Window {
    public void Join() {
        var avatar = KBEngineApp.app.player() as LobbyAvatar;
        avatar.reqJoinArena(1);
        Close();
    }

    public void JoinToturial() {
        SceneManager.LoadScene("Tutorial");
    }
}
