// Stand-in for the sign-in service's own records behind the Facebook SDK stand-in (FacebookUnity.cs): the
// accounts (id, name, whether they use the app), who is friends with whom, the account the device signs in as and
// its kept login (user id, token, expiry, permissions), the app requests between accounts (id, from, to, data) and
// the posts shared. When the setting GAME_SERVER_FOLDER names a folder they are read at first use from
// "<folder>/Facebook.json" and written back after each change; unset, they live in memory (empty until a login
// finds no account, so it is cancelled).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public class FacebookData
    {
        public class Account
        {
            public string Id;
            public string Name;
            public bool UsesApp;
        }

        public class Login
        {
            public string UserId;
            public string Token;
            public DateTime Expires;
            public List<string> Permissions = new List<string>();
        }

        public class Request
        {
            public string Id;
            public string From;
            public string To;
            public string Message;
            public string Data;
            public string Title;
            public DateTime Created;
        }

        public class Post
        {
            public string Id;
            public string From;
            public string Link;
            public string Name;
            public string Caption;
            public string Picture;
            public DateTime Created;
        }

        public List<Account> Accounts = new List<Account>();
        public List<string[]> Friendships = new List<string[]>();
        public string Device;
        public Login DeviceLogin;
        public List<Request> Requests = new List<Request>();
        public List<Post> Posts = new List<Post>();
        public long LastId = 500000;

        static FacebookData current;
        string file;

        // The records, read from the server folder at first use.
        public static FacebookData Current
        {
            get
            {
                if (current != null) return current;
                current = StandInServer.ServerFolder.Read<FacebookData>("Facebook.json", out string path);
                current.file = path;
                return current;
            }
        }

        public void Store()
        {
            StandInServer.ServerFolder.Write(file, this);
        }

        public Account Find(string id)
        {
            return Accounts.Find(a => a.Id == id);
        }

        public IEnumerable<Account> FriendsOf(string id)
        {
            return Friendships.Where(f => f.Contains(id)).Select(f => Find(f[0] == id ? f[1] : f[0])).Where(a => a != null);
        }

        public string NextId()
        {
            return (++LastId).ToString();
        }
    }
}
