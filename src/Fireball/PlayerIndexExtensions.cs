using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

/// <summary>
/// Extension helpers that add new methods to the PlayerIndex enumeration.
/// </summary>
public static class PlayerIndexExtensions
{
    /// <summary>
    /// Checks if a player is still allowed to purhase the game.
    /// This allows the game to disable the Buy Game option for players
    /// who don't have the necessary privileges (for instance if the player is
    /// a child user who hasn't been allowed to buy the game).
    /// </summary>
    /// <param name="player">Player to test</param>
    /// <returns>True if the player is permitted to buy the game</returns>
    public static bool CanBuyGame(this PlayerIndex player)
    {
        // When no gamer is signed in at this index the result is false. The purchase privilege is
        // only read for a signed-in gamer.
        SignedInGamer gamer = Gamer.SignedInGamers[player];
        if (gamer != null)
        {
            return gamer.Privileges.AllowPurchaseContent;
        }
        return false;
    }
}
