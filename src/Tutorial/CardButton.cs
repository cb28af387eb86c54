/*
 * Drives one item card's cooldown display in the tutorial. Each frame it compares the seconds
 * since the avatar's epTime with an 18 second cooldown. While charging it greys the card and shows
 * a countdown; when the card becomes ready it plays a one-time pop, ripple and sound. A click or
 * press while ready starts a bonus window and restarts the cooldown.
 */
using UnityEngine;
using Assets.UltimateIsometricToolkit.Scripts.Utils;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using LitJson;
using DG.Tweening;
namespace Tutorial
{
    /// <summary>
    /// 道具卡片按钮
    /// </summary>
    public class CardButton : MonoBehaviour, IPointerClickHandler
    {
        public int index;
        public AudioSource audio;
        public GameObject circleRipple;
        public Image icon;
        public Image CPImage;
        public Text timeText;
        public GameObject frameSprite;
        public GameAvatar _avatar;
        void Update()
        {

            CardModeUpdate();
        }
        /// <summary>
        /// 道具卡片更新
        /// </summary>
        void CardModeUpdate()
        {
            double elapsed = (DateTime.Now - _avatar.epTime).TotalSeconds;
            double ratio = elapsed / 18;
            if (ratio >= 1)
            {
                // The frame's active state marks whether the ready effects already ran, so they
                // play once per cooldown.
                if (!frameSprite.activeSelf)
                {
                    icon.color = Color.white;
                    frameSprite.SetActive(true);
                    timeText.gameObject.SetActive(false);
                    transform.DOKill();
                    transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.3f, 10, 1);
                    circleRipple.SetActive(true);
                    audio.Stop();
                    audio.Play();
                }
            }
            else
            {
                icon.color = new Color(0.5f, 0.5f, 0.5f, 0.4f);
                frameSprite.SetActive(false);
                timeText.gameObject.SetActive(true);
                // The countdown rounds up: 5.2 seconds elapsed shows 13.
                timeText.text = Math.Ceiling(18 - elapsed).ToString();
                circleRipple.SetActive(false);
            }
            // The fill drains from 1 to 0 as the cooldown runs; at ratio 0.5 it is 0.5.
            CPImage.fillAmount = 1 - Mathf.Clamp01(Convert.ToSingle(ratio));
        }
        void OnDisable()
        {
            transform.DOKill();
            transform.localScale = Vector3.one;
        }
        /// <summary>
        /// 添加按钮事件
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            TryCreateItem();
        }

        public void OnPointerDown()
        {
            transform.DOKill();
            transform.localScale = new Vector3(1.2f, 0.8f);
            TryCreateItem();
        }

        void TryCreateItem()
        {
            // Exactly 0 only after Update saw the cooldown finished, since the clamp pins it
            // there.
            if (CPImage.fillAmount == 0)
            {
                // bonusTime is set 2.5 seconds ahead and epTime is reset, which restarts the 18
                // second countdown.
                _avatar.bonusTime = DateTime.Now.AddSeconds(2.5);
                _avatar.epTime = DateTime.Now;
            }
        }

        public void Normalization()
        { 
            transform.DOKill();
            
            transform.DOScale(new Vector3(0.8f, 1.2f), 0.05f);
            transform.DOScale(1, 0.1f).SetDelay(0.05f);
        }
    }
}
