/*
 * Screen states of the Lion game: normal play, choosing, gambling, collecting, pay table, trail
 * and feature phases, loading, and exiting.
 */
using LionOfNemea.Logic.Lion;

namespace LionOfNemea.GameScreens.Lion
{
    public enum GameState
    {
        Normal,
        Choose,
        GambleCards,
        GameStarted,

        Collect,
        PayTable,
        
        TrailStart,
        TrailEnd,
        
        FeatureStart,
        FeatureEnd,
        FeatureEndWait,
        FeatureStartAnimation,

        GambleCardsLoading,
        PayTableLoading,

        Exiting
    }
}
