// Stand-in for Xbox Live sign-in and marketplace (Microsoft.Xna.Framework.GamerServices), which
// MonoGame does not have. No profile is ever signed in and the game always runs as a trial.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        /// <summary>Always true here: the game is unpaid. Only the game's tests set it.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>No system overlay is ever shown.</summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>The marketplace needs a signed-in profile, and there never is one.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("No profile is signed in on " + player + ".");
        }

        /// <summary>There is no sign-in service, so no prompt is shown.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly) { }
    }

    public class Gamer
    {
        public string Gamertag { get; }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamerCollection
    {
        /// <summary>No profile is signed in on any controller.</summary>
        public Gamer this[PlayerIndex index] { get { return null; } }
    }
}
