// Stand-in for Microsoft.Xna.Framework.GamerServices, the console's sign-in and store service,
// which MonoGame does not have. It is not rebuilt: only the members the game calls, for a machine
// where no profile can sign in and the store always answers unpaid (trial).
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static Guide()
        {
            IsTrialMode = true;
        }

        /// <summary>No system overlay is ever shown here.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>The store answers unpaid; only a test's own call may set it false.</summary>
        public static bool IsTrialMode { get; internal set; }

        /// <summary>No profile can sign in to the store here, so the request always fails.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("No signed-in profile for " + player + " can reach the store.");
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
