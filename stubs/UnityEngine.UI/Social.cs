// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms and .GameCenter), a
// sign-in stand-in: the local user is signed out unless a test signs one in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }

        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    // The device's platform: Authenticate succeeds only for the account that a test signed in.
    internal sealed class StandInPlatform : ISocialPlatform, ILocalUser
    {
        internal string accountId, accountName;
        private bool signedIn;

        public ILocalUser localUser
        {
            get { return this; }
        }

        public bool authenticated
        {
            get { return signedIn; }
        }

        public string id
        {
            get { return signedIn ? accountId : ""; }
        }

        public string userName
        {
            get { return signedIn ? accountName : ""; }
        }

        public void Authenticate(Action<bool> callback)
        {
            signedIn = accountId != null;
            callback(signedIn);
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
        internal static bool completionBanner;

        public static void ShowDefaultAchievementCompletionBanner(bool value)
        {
            completionBanner = value;
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static StandInPlatform device = new StandInPlatform();

        public static ISocialPlatform Active { get; set; } = device;

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        // Stand-in control: the device holds this account, so the next Authenticate succeeds with it.
        public static void StandInSignIn(string userId, string userName = "")
        {
            device.accountId = userId;
            device.accountName = userName;
        }

        internal static void StandInReset()
        {
            device = new StandInPlatform();
            Active = device;
            SocialPlatforms.GameCenter.GameCenterPlatform.completionBanner = false;
        }
    }
}
