/*
 * Starts the Territory tutorial demo through the base ExampleGame constructor.
 */
namespace CircuitGame.GameScreens
{
	public class TerritoryGameClient : ExampleGame
	{
		#region Construct
		public TerritoryGameClient()
			: base(ExampleGameType.DemoTutorialTerritory, false)
		{
		}
		#endregion
	}
}
