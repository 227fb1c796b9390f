/*
 * Declares the kinds of example game; BasicTutorial is 0, the default.
 */
namespace CircuitGame
{
    public enum ExampleGameType
    {
        BasicTutorial,
        DemoTutorial,
        DemoTutorialTerritory,
        LastPlayed1,
        LastPlayed2,
        LastPlayed3,
        NetworkedHost,
        NetworkedClient
    }
}
