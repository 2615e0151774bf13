// Stand-in for Xamarin.Firebase (Messaging, Iid): one token per data folder; messages come from the device stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Android.Runtime;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = new Dictionary<string, string>(data); }

        public IDictionary<string, string> Data { get; }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        static readonly object gate = new object();
        static string token;

        FirebaseInstanceId() { }

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>
        /// The task always completes with a token; Firebase's can fail, for example without a
        /// network.
        /// </summary>
        public Android.Gms.Tasks.Task GetInstanceId() =>
            new Android.Gms.Tasks.Task(System.Threading.Tasks.Task.Run(() => (object)new Result(Token())));

        // HOME/firebase_token: 32 hex digits, made on first use.
        static string Token()
        {
            lock (gate)
            {
                if (token != null) return token;
                var file = Path.Combine(DeviceHost.DataFolder, "firebase_token");
                if (File.Exists(file)) return token = File.ReadAllText(file).Trim();
                token = RandomNumberGenerator.GetHexString(32, true);
                File.WriteAllText(file, token);
                return token;
            }
        }

        internal static void Reset() { lock (gate) token = null; }

        class Result : Java.Lang.Object, IInstanceIdResult
        {
            public Result(string token) { Token = token; }

            public string Token { get; }
        }
    }

    public interface IInstanceIdResult
    {
        string Token { get; }
    }
}
