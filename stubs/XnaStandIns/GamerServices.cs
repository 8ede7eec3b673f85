// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (console sign-in and marketplace),
// which MonoGame lacks: only the members the game calls. Nobody is signed in, no guide overlay
// is shown, and the game runs as the unpaid trial; the marketplace buys nothing.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("aVoxelAct.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode { WaitingForPlayers, UsingScoreboards, Danger }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class Gamer
    {
        public static IList<SignedInGamer> SignedInGamers { get; } = new List<SignedInGamer>().AsReadOnly();
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer() { }
        public GamerPresence Presence { get; } = new GamerPresence();
        public bool IsSignedInToLive { get; }
        public PlayerIndex PlayerIndex { get; }
    }

    public static class Guide
    {
        public static bool IsVisible { get { return false; } }
        public static bool IsTrialMode { get; internal set; } = true;
        public static void ShowMarketplace(PlayerIndex player) { }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
