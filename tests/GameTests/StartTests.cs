/*
 * Boots with half a second of play so the loading text still shows, then after six more seconds
 * expects the battle HUD's currency and hero controls.
 */
using Xunit;

namespace GameTests
{
    public class StartTests
    {
        [Fact]
        public void LoadingReachesTheBattleHud()
        {
            Play.Boot(seconds: 0.5f);
            Assert.NotNull(Play.Text("LoadingText"));
            Play.Wait(6f);
            string screen = Play.Show();
            Assert.Null(Play.Text("LoadingText"));
            Assert.Contains("CurrencyBar/GoldNumText", screen);
            Assert.Contains("CurrencyBar/DiamondNumText", screen);
            Assert.Contains("ButtonHeroInfo", screen);
        }
    }
}
