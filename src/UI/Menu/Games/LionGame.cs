/*
 * Registers Lion of Nemea as MultiGameType.Lion with the content root "Content". It builds a
 * LionGameScreen with no parent and keeps it in Screen.
 */
using LionOfNemea.Core.Widgets;
using LionOfNemea.GameScreens.Lion;

namespace LionOfNemea.UI.Menu.Games
{
    /// <summary>
    /// Lion of Nemea in the menu of games.
    /// </summary>
    internal class LionGame : MultiGame
    {
        public override MultiGameType GameType
        {
            get { return MultiGameType.Lion; }
        }

        protected override string ContentName
        {
            get { return "Content"; }
        }

        public LionGameScreen Screen { get; private set; }

        protected override Widget CreateGameScreen()
        {
            return Screen = new LionGameScreen(widgetManager, null);
        }
    }
}
