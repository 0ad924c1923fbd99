// Stand-in for the Facebook SDK (sign-in and posting service, not rebuilt). Init, Login and Feed answer on a
// later frame, as the real dialogs do; Feed answers as a completed post; Post and Feed print what would be
// posted. The state lives on a kept object, so a new world starts logged out.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate(FBResult result);

    public class FBResult
    {
        public string Error;
        public string Text;
    }
}

public static class FB
{
    private class Session : MonoBehaviour
    {
        public bool initialized, loggedIn;
        public readonly List<System.Action> answers = new List<System.Action>();

        private void Update()
        {
            System.Action[] due = answers.ToArray();
            answers.Clear();
            foreach (System.Action answer in due) answer();
        }
    }

    private static Session session;

    private static Session Current
    {
        get
        {
            if (session == null)
            {
                GameObject go = new GameObject("FacebookSession");
                Object.DontDestroyOnLoad(go);
                session = go.AddComponent<Session>();
            }
            return session;
        }
    }

    public static bool IsInitialized { get { return Current.initialized; } }
    public static bool IsLoggedIn { get { return Current.loggedIn; } }

    public static void Init(Facebook.InitDelegate onInitComplete)
    {
        Current.initialized = true;
        Current.answers.Add(() => onInitComplete());
    }

    public static void Login(string scope, Facebook.FacebookDelegate callback)
    {
        Debug.Log("FB.Login");
        Current.loggedIn = true;
        Current.answers.Add(() => callback(new Facebook.FBResult { Text = "{\"logged_in\":true}" }));
    }

    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription,
        string picture, string mediaSource, string actionName, string actionLink, string reference,
        Dictionary<string, string[]> properties, Facebook.FacebookDelegate callback)
    {
        Debug.Log("FB.Feed: link=" + link + " picture=" + picture);
        Current.answers.Add(() => { if (callback != null) callback(new Facebook.FBResult { Text = "{\"posted\":true}" }); });
    }

    public static void Post(string message, string picture)
    {
        Debug.Log("FB.Post: " + message + " picture=" + picture);
    }
}
