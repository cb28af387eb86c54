/*
 * Shows the result screen. Enabling it blurs the main camera. SetContent hides the listed objects,
 * parses the JSON, and calls ShowIcon, which fills the player icons and then slides the panel up.
 * That slide's completion calls ShowReward, which fills the reward slots and spins in the
 * back-to-lobby button.
 */
namespace Score
{
    using UnityEngine;
    using LitJson;
    using DG.Tweening;
    using DG.Tweening.Core;

    public class Score : MonoBehaviour
    {
        public GameObject[] hideObject;
        public Transform backLobbyButton;
        public Transform RewardText;
        public Transform playerTrafrom;
        public RewardUI[] rewards;
        private JsonData jsonData;

        public void BackLobby()
        {
            (KBEngine.KBEngineApp.app.player() as KBEngine.GameAvatar).ReqBackLobby();
        }

        public void OnEnable()
        {
            var blurCamera = Camera.main.GetComponent<BlurCamera>();
            blurCamera.DOKill();
            blurCamera.SetBlur(true);
            blurCamera.DOInteration(10, 0.2f);
        }

        public void SetContent(string json)
        {
            for (int i = 0; i < hideObject.Length; i++)
            {
                if (hideObject[i] != null)
                {
                    hideObject[i].SetActive(false);
                }
            }
            jsonData = JsonMapper.ToObject(json);
            ShowIcon();
        }

        private void ShowIcon()
        {
            playerTrafrom.localPosition = new Vector3(0, -37f);
            var icons = playerTrafrom.GetComponentsInChildren<PlayerIcon>();
            // Icons beyond the "player" array are hidden, and entries beyond the number of icons
            // are ignored. Icon i gets a delay of i × 0.58 s, and the panel move waits count × 0.7
            // + 0.3 s; with 3 players that is 2.4 s.
            var count = jsonData["player"].Count;
            for (var i = 0; i < icons.Length; i++)
            {
                if (i < count)
                {
                    icons[i].gameObject.SetActive(true);
                    icons[i].SetContent(jsonData["player"][i], i * 0.58f);
                }
                else
                {
                    icons[i].gameObject.SetActive(false);
                }
            }
            playerTrafrom.DOLocalMoveY(16f, 0.58f).SetDelay(count * 0.7f + 0.3f).SetEase(Ease.OutBack).OnComplete(() => { ShowReward(); });
        }



        private void ShowReward()
        {
            RewardText.DOScale(1f, 0.3f);
            var count = jsonData["reward"].Count;
            for (var i = 0; i < rewards.Length; i++)
            {
                if (i < count)
                {
                    var reward = jsonData["reward"][i];
                    // Each JSON reward is rebuilt as a dictionary of integer type, id and amount,
                    // the form Reward's constructor receives here.
                    var data = new System.Collections.Generic.Dictionary<string, object>();
                    data["type"] = (int)reward["type"];
                    data["id"] = (int)reward["id"];
                    data["amount"] = (int)reward["amount"];
                    rewards[i].gameObject.SetActive(true);
                    rewards[i].SetContent(new Reward(data, null));
                }
                else
                {
                    rewards[i].gameObject.SetActive(false);
                }
            }
            backLobbyButton.localScale = Vector3.zero;
            backLobbyButton.DOScale(1f, 0.3f).SetEase(Ease.OutExpo).SetDelay(0.58f);
            // Spins the button from 0 to 720 degrees, two full turns, over 0.3 s, sharing the 0.58
            // s delay of the scale tween.
            DOTween.To(() => 0, x => backLobbyButton.eulerAngles = new Vector3(0f, 0f, x), 720, 0.3f).SetEase(Ease.OutExpo).SetDelay(0.58f);
        }
    }
}
