// Stand-in for the console's XNA GamerServices gamer types (Gamer, GamerCollection, GamerProfile),
// which MonoGame does not have. Profiles here are offline and have no picture.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        public string Gamertag { get; internal set; }
        public object Tag { get; set; }

        // Replaced by a new collection on every sign-in, so a loop over the old one is never broken.
        public static GamerCollection<SignedInGamer> SignedInGamers { get; internal set; } = new GamerCollection<SignedInGamer>(new List<SignedInGamer>());

        // The profile is ready at once: the callback runs before this returns.
        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            IAsyncResult result = new CompletedAsyncResult(asyncState);
            if (callback != null) { callback(result); }
            return result;
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return new GamerProfile();
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        public GamerCollection(IList<T> list) : base(list) { }
    }

    public class GamerProfile
    {
        // No gamer pictures here: the game falls back to its own icon.
        public Texture2D GamerPicture { get { return null; } }
    }

    // An asynchronous operation that has already finished.
    internal class CompletedAsyncResult : IAsyncResult
    {
        public CompletedAsyncResult(object asyncState) { AsyncState = asyncState; }

        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }
}
