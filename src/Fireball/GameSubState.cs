using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Fireball
{
    /// <summary>
    /// States of a game in progress. RESPAWN and RESPAWN_WAIT belong to deathmatch play, SPAWN_WAVE
    /// through FINISHED follow the wave cycle, and HOW_TO_PLAY is entered from the main menu.
    /// </summary>
    public enum GameSubState
    {
        NEW_GAME, // create new game and display fade-in message
        RESPAWN, // deathmatch players lose points and respawn after a brief fade

        SPAWN_WAVE, // at the start of a new wave, display message, add player and enemies to screen
        GAMEPLAY, // game is being played
        WAVE_DONE, // in the current wave, there are no more enemies left

        PLAYER_DEAD, // player hits 0 health or switches from WAVES to DEATHMATCH with 0 lives left
        FINISHED, // player has completed and survived the last wave
        RESPAWN_WAIT, // display message to the left of the dead player

        HOW_TO_PLAY // player has pressed start on main menu, show tutorial slides
    }
}
