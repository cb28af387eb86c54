// Stand-in for the Facebook Unity SDK (sign-in service, plain, in-memory graph): only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    internal class FBResult : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        static readonly Dictionary<string, string> names = new Dictionary<string, string>();
        static readonly Dictionary<string, List<string>> friends = new Dictionary<string, List<string>>();
        static string loggedInUser;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return loggedInUser != null; } }

        /// <summary>The user who signs in on this device at the next login; null means the login is cancelled.</summary>
        public static string StandInCurrentUser { get; set; }

        /// <summary>Adds a user to the graph; friendships are mutual, as on Facebook.</summary>
        public static void StandInAddUser(string id, string name, params string[] friendIds)
        {
            names[id] = name;
            foreach (string friend in friendIds)
            {
                Link(id, friend);
                Link(friend, id);
            }
        }

        static void Link(string id, string friend)
        {
            List<string> list;
            if (!friends.TryGetValue(id, out list))
                friends[id] = list = new List<string>();
            if (!list.Contains(friend))
                list.Add(friend);
        }

        internal static void StandInReset()
        {
            names.Clear();
            friends.Clear();
            loggedInUser = null;
            StandInCurrentUser = null;
            IsInitialized = false;
        }

        /// <summary>
        /// Init finishes at once and calls onInitComplete before returning, and it ignores
        /// onHideUnity and authResponse; the SDK initializes asynchronously.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        /// <summary>
        /// The body is empty in this stub, while the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        /// <summary>
        /// No login dialog is shown, and the callback runs before the method returns; the SDK shows
        /// its login flow and answers later.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var result = new FBResult();
            if (StandInCurrentUser != null && names.ContainsKey(StandInCurrentUser))
            {
                loggedInUser = StandInCurrentUser;
                var dict = new Dictionary<string, object> { { "user_id", loggedInUser }, { "granted_permissions", string.Join(",", permissions ?? new string[0]) } };
                result.ResultDictionary = dict;
                result.RawResult = JsonMapper.ToJson(dict);
            }
            else
            {
                result.Cancelled = true;
                result.Error = "Login cancelled: no user signed in on this device";
            }
            if (callback != null)
                callback(result);
        }

        /// <summary>
        /// The method and formData are ignored and no request is made: every query is answered
        /// synchronously from the in-memory graph, unlike the SDK, which calls the Graph API over
        /// the network.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            FBResult result = Answer(query);
            if (callback != null)
                callback(result);
        }

        static FBResult Answer(string query)
        {
            string[] pathAndQuery = query.TrimStart('/').Split(new[] { '?' }, 2);
            string[] path = pathAndQuery[0].Split('/');
            var args = new Dictionary<string, string>();
            if (pathAndQuery.Length > 1)
            {
                foreach (string pair in pathAndQuery[1].Split('&'))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    args[kv[0]] = kv.Length > 1 ? kv[1] : "";
                }
            }

            string id = path[0];
            if (id == "me")
            {
                if (loggedInUser == null)
                    return new FBResult { Error = "An active access token must be used to query information about the current user." };
                id = loggedInUser;
            }
            if (!names.ContainsKey(id))
                return new FBResult { Error = "(#803) Some of the aliases you requested do not exist: " + id };

            if (path.Length > 1 && path[1] == "picture")
            {
                string w, h;
                int width = args.TryGetValue("width", out w) ? int.Parse(w) : 50;
                int height = args.TryGetValue("height", out h) ? int.Parse(h) : 50;
                // A blank texture of the requested size stands for the picture, where the SDK
                // downloads the image.
                var texture = new Texture2D(width, height);
                texture.name = id;
                return new FBResult { Texture = texture };
            }
            if (path.Length > 1)
                return new FBResult { Error = "Unknown path components: /" + path[1] };

            string fieldList;
            string[] fields = args.TryGetValue("fields", out fieldList) ? fieldList.Split(',') : new[] { "id", "name" };
            var dict = new Dictionary<string, object>();
            foreach (string field in fields)
            {
                if (field == "id")
                    dict["id"] = id;
                else if (field == "name")
                    dict["name"] = names[id];
                else if (field == "friends")
                    dict["friends"] = Friends(id);
                else
                    return new FBResult { Error = "(#100) Tried accessing nonexisting field (" + field + ")" };
            }
            return new FBResult { ResultDictionary = dict, RawResult = JsonMapper.ToJson(dict) };
        }

        static Dictionary<string, object> Friends(string id)
        {
            List<string> list;
            var data = new List<object>();
            if (friends.TryGetValue(id, out list))
            {
                foreach (string friend in list.Where(names.ContainsKey))
                    data.Add(new Dictionary<string, object> { { "name", names[friend] }, { "id", friend } });
            }
            return new Dictionary<string, object>
            {
                { "data", data },
                { "summary", new Dictionary<string, object> { { "total_count", data.Count } } }
            };
        }
    }
}
