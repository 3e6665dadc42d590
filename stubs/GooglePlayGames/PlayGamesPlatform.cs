// Stand-in for the Google Play Games plugin: signs a local player in and out; no server.
using System;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        private bool authenticated;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("PlayGamesPlatform: signed in as " + GetUserId());
            callback(true);
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        public string GetUserId()
        {
            return authenticated ? "local-" + Environment.UserName : string.Empty;
        }

        public void SignOut()
        {
            authenticated = false;
            Debug.Log("PlayGamesPlatform: signed out");
        }
    }
}

// Imported by the game's scripts, but nothing in them is used: a namespace shows in a built library only with a type in it.
namespace GooglePlayGames.BasicApi
{
    internal static class Namespace
    {
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    internal static class Namespace
    {
    }
}
