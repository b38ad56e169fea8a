// Stand-in for the Parse Unity SDK (namespace Parse): ParseUser (class "_User") and anonymous log-in.
// Passwords are kept in the store as a SHA-256 hash (hidden field _hashed_password); the current user's
// objectId is kept in <store>/_currentUser.json so that it survives a restart.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    [ParseClassName("_User")]
    public class ParseUser : ParseObject
    {
        const string CurrentUserFile = "_currentUser";
        static ParseUser current;
        static string currentDir;

        public ParseUser() { }

        public string Username
        {
            get { string name; return TryGetValue("username", out name) ? name : null; }
            set { this["username"] = value; }
        }

        public string Password { set { this["password"] = value; } }
        public static ParseQuery<ParseUser> Query => new ParseQuery<ParseUser>();

        public static ParseUser CurrentUser
        {
            get
            {
                lock (ParseStore.Sync)
                {
                    string dir = ParseClient.StoreDirectory;
                    if (dir != currentDir)
                    {
                        currentDir = dir;
                        current = null;
                        var saved = ParseStore.ReadJson(CurrentUserFile) as JObject;
                        string id = saved == null ? null : (string)saved["objectId"];
                        var row = id == null ? null : ParseStore.Load("_User").FirstOrDefault(r => (string)r["objectId"] == id);
                        if (row != null) current = (ParseUser)FromRow("_User", typeof(ParseUser), row);
                    }
                    return current;
                }
            }
        }

        static void SetCurrent(ParseUser user)
        {
            currentDir = ParseClient.StoreDirectory;
            current = user;
            if (user != null) ParseStore.WriteJson(CurrentUserFile, new JObject { ["objectId"] = user.ObjectId });
            else if (System.IO.File.Exists(ParseStore.PathOf(CurrentUserFile))) System.IO.File.Delete(ParseStore.PathOf(CurrentUserFile));
        }

        public Task SignUpAsync()
        {
            try
            {
                lock (ParseStore.Sync)
                {
                    if (ObjectId != null) throw new ParseException(ParseException.ErrorCode.OtherCause, "Cannot sign up a user that already exists.");
                    if (!ContainsKey("password") || string.IsNullOrEmpty(this["password"] as string))
                        throw new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up user with an empty password.");
                    SaveNow();
                    SetCurrent(this);
                }
                return Task.CompletedTask;
            }
            catch (Exception e) { return Task.FromException(e); }
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            try
            {
                lock (ParseStore.Sync)
                {
                    var row = ParseStore.Load("_User").FirstOrDefault(r => (string)r["username"] == username);
                    if (row == null || password == null || (string)row["_hashed_password"] != Hash(password))
                        throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password.");
                    var user = (ParseUser)FromRow("_User", typeof(ParseUser), row);
                    SetCurrent(user);
                    return Task.FromResult(user);
                }
            }
            catch (Exception e) { return Task.FromException<ParseUser>(e); }
        }

        public static void LogOut() { lock (ParseStore.Sync) SetCurrent(null); }

        internal static Task<ParseUser> LogInAnonymously()
        {
            try
            {
                // An anonymous user here is a plain user with a random 25-character username and
                // no password. The SDK links anonymous users through anonymous authData.
                var user = new ParseUser { Username = Guid.NewGuid().ToString("N").Substring(0, 25) };
                lock (ParseStore.Sync) { user.SaveNow(); SetCurrent(user); }
                return Task.FromResult(user);
            }
            catch (Exception e) { return Task.FromException<ParseUser>(e); }
        }

        internal override void BeforeSave(List<JObject> rows, JObject row)
        {
            string name = Username;
            if (string.IsNullOrEmpty(name))
                throw new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up user with an empty name.");
            if (rows.Any(r => r != row && (string)r["username"] == name))
                throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username.");
            string password;
            if (TryGetValue("password", out password))
            {
                row["_hashed_password"] = Hash(password ?? "");
                Remove("password");
            }
        }

        /// <summary>
        /// Gives an unsalted SHA-256 hex digest, which LogInAsync compares with _hashed_password.
        /// Parse Server stores a bcrypt hash in that field.
        /// </summary>
        static string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
        }
    }

    public static class ParseAnonymousUtils
    {
        /// <summary>Signs up and logs in a new user with a random username and no password.</summary>
        public static Task<ParseUser> LogInAsync() => ParseUser.LogInAnonymously();
    }
}
