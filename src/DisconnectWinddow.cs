/*
 * Shows a disconnect message with caller-supplied title, text and button label. RefreshConnect
 * hides it, destroys the Client object if one exists, and loads the Login scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DisconnectWinddow : Window
{

    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text infoText;
    [SerializeField]
    private Text buttonText;

    public void Open(string title, string info, string button)
    {
        titleText.text = title;
        infoText.text = info;
        buttonText.text = button;
        // The texts are always replaced. The window is activated and Open is called only when it
        // is inactive, so repeated calls while shown just change the text.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            Open();
        }
    }
    
    public void RefreshConnect()
    {
        gameObject.SetActive(false);
        if (Client.instance != null)
            Destroy(Client.instance.gameObject);
        SceneManager.LoadScene("Login");
    }
}
