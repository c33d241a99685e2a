/*
 * Checks the title screen shows both logos and Press Start, and that pressing Start reaches the
 * main menu.
 */
using Xunit;

namespace Fireball.Tests
{
    public class StartTests
    {
        [Fact]
        public void TitleShowsLogosAndPressStartThenStartLeadsToTheMainMenu()
        {
            using (BrivoLor game = Play.Start())
            {
                // Two extra frames so the title elements exist before they are checked.
                Play.Frames(game, 2);
                Assert.Equal(GameState.GS_START, game.game_state);
                Assert.True(game.ui_manager[1].TypeExists(UIElementType.BRIVOLORS));
                Assert.True(game.ui_manager[1].TypeExists(UIElementType.FIREBALL));
                Assert.Equal("Press Start", game.ui_manager[1].ui_element[game.start_ui].display_string);

                Play.Pad(game, "press Start");
                Assert.True(Play.Until(game, () => game.game_state == GameState.GS_MAIN_MENU));
            }
        }
    }
}
