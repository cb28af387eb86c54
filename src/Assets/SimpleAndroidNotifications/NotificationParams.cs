using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
#pragma warning disable 169 // Android-only
        public string Ticker;
#pragma warning restore 169

#if UNITY_ANDROID
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
#endif

        public bool Sound = true;
        public bool Vibrate = true;
        public bool Light = true;
    }
}
