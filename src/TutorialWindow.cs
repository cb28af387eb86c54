/*
 * Runs the tutorial's modal panel. Enabling it plays a sound, shakes the Window child, turns on
 * the main camera's Blur and hides the hideObject list. SetStage fills the title, texts and image
 * for a named stage, and the avatar and point scripts call it. Close reads title.text to decide
 * whether to advance or restore the scene.
 */
using DG.Tweening;
using UnityStandardAssets.ImageEffects;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialWindow : MonoBehaviour {

    /// <summary>
    /// Only the Finish stage sets this. It makes the next fallthrough Close load the Loading scene
    /// and store HasTraining = 1.
    /// </summary>
    private bool isFinish = false;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Image image;

    [SerializeField]
    private Text info;
    
    [SerializeField]
    private Text tipInfo;

    [SerializeField]
    private AudioSource audioSource;

    [SerializeField]
    private GameObject[] hideObject;

    [SerializeField]
    private Sprite[] sprites;

    [SerializeField]
    private GameObject crow;

    [SerializeField]
    private GameObject Finger;

    [SerializeField]
    private GameObject StartImage;

    void OnEnable()
    {
        this.audioSource.Play();
        this.transform.Find("Window").DOShakeScale(0.175f ,0.05f, 10, 90);
        Camera.main.GetComponent<Blur>().enabled = true;
        for (int i = 0; i < hideObject.Length; i++)
        {
            hideObject[i].SetActive(false);
        }
    }

    public void Close()
    {
        // The first title advances to Move, and the title written by GetCrow advances to Finish.
        // The panel stays active, so OnEnable does not rerun and the sound and shake are replayed
        // here.
        if (title.text == "開始教學!")
        {
            SetStage("Move");
            this.audioSource.Play();
            this.transform.Find("Window").DOShakeScale(0.175f, 0.05f, 10, 90);
        }
        else if(title.text == "保護皇冠!")
        {
            SetStage("Finish");
            this.audioSource.Play();
            this.transform.Find("Window").DOShakeScale(0.175f, 0.05f, 10, 90);
        }
        else
        {
            if (isFinish)
            {
                SceneManager.LoadScene("Loading");
                PlayerPrefs.SetInt("HasTraining", 1);
            }
            Camera.main.GetComponent<Blur>().enabled = false;
            for (int i = 0; i < hideObject.Length; i++)
            {
                hideObject[i].SetActive(true);
            }
            this.gameObject.SetActive(false);
        }
    }

    public void SetStage(string stage)
    {
        // Resets to the default layout, with the finger hidden and the image shown. An unknown
        // stage name leaves only this reset.
        StartImage.SetActive(false);
        Finger.SetActive(false);
        image.gameObject.SetActive(true);
        switch (stage)
        {
            case "Move":
                Finger.SetActive(true);
                image.gameObject.SetActive(false);
                title.text = "移動操作!";
                info.text = "首先,滑動你的手指\n可以改變咕咕騎士前進的方向!";
                tipInfo.text = "滑動手指,改變前進的方向!";
                this.gameObject.SetActive(true);
                break;
            case "Crow":
                image.sprite = sprites[0];
                title.text = "撿起皇冠!";
                info.text = "接下來找到皇冠,並移動到皇冠上\n就能撿起皇冠";
                tipInfo.text = "找到皇冠!";
                crow.SetActive(true);
                this.gameObject.SetActive(true);
                break;
            case "GetCrow":
                image.sprite = sprites[0];
                title.text = "保護皇冠!";
                info.text = "擁有皇冠後,會獲得神奇的能力!\n但是也要面對被其他敵人吃掉的命運";
                this.gameObject.SetActive(true);
                break;
            // This case does not activate the panel itself; it is reached from Close while the
            // panel is already open.
            case "Finish":
                image.sprite = sprites[1];
                title.text = "完成教學!";
                info.text = "哇~好厲害!\n看來你做好成為國王的準備了";
                isFinish = true;
                break;
        }
    }
}
