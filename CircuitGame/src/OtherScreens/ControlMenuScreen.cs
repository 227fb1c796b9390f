/*
 * Builds the controls options screen: a table-layout menu with a single vibration entry, plus a
 * key reference image chosen by host type. Every event on that entry flips the stored option and
 * refreshes its shown value, and cancelling saves the game data before the base menu leaves.
 */
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame.OtherScreens {
	public class ControlMenuScreen : MenuScreen {
		MenuEntry vibrationMenuEntry;

		Texture2D controlImage;
		Vector2 controlImagePosition = new Vector2(660,240);

		public ControlMenuScreen()
			: base(string.Empty) {
		}

		public override void Initialize() {
			menuLayout = MenuLayoutEnum.Table;
			titleImage = BackgroundAssetLoader.GetTexture("Menus/options/title_controls");

			if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam) {
				controlImage = BackgroundAssetLoader.GetOrLoadTexture("Menus/options/quick_keys");
			} else {
				controlImage = BackgroundAssetLoader.GetOrLoadTexture("Menus/options/quick_keys_nonsteam");
			}
			//Set the Menu Entry locations now programmatically.
			col2Position = 400;
			col3Position = 500;
			col4Position = 600;

			// Create our menu entries.
			vibrationMenuEntry = new MenuEntry(string.Empty) { Text = "Controller Vibration:" };
			// Selected, Incremented and Decremented all toggle, so any of them flips the setting
			// once.
			vibrationMenuEntry.Selected += VibrationSelected;
			vibrationMenuEntry.Incremented += VibrationSelected;
			vibrationMenuEntry.Decremented += VibrationSelected;

			MenuEntries.Add(vibrationMenuEntry);

			// Needs the entry created above, and runs before base.Initialize so the value is set
			// before the menu starts.
			SetMenuEntryText();
			base.Initialize();
		}

		void SetMenuEntryText() {
			// A missing option counts as true, so it shows "on".
			vibrationMenuEntry.Value = DataManagement.GetGameOptionBool("vibrationEnabled", true) ? "on" : "off";
		}

		public override void Draw(GameTime gameTime) {
			ScreenManager.FadeBackBufferToBlack(215);

			Color color = Color.White;
			color.A = TransitionAlpha;
			color = color.PreMultiplyAlpha();

			Vector2 position = controlImagePosition;
			// The image slides left of its spot by transitionOffset × 256 while coming on, and
			// right by transitionOffset × 512 otherwise.
			if (ScreenState == ScreenState.TransitionOn) {
				position.X -= transitionOffset * 256;
			} else {
				position.X += transitionOffset * 512;
			}

			base.Draw(gameTime);

			// Drawn in its own batch after the menu, so the image sits on top.
			ScreenManager.SpriteBatch.Begin();
			ScreenManager.SpriteBatch.Draw(controlImage, position, color);
			ScreenManager.SpriteBatch.End();
		}


		#region Handle Input

		protected override void OnCancel(PlayerIndex playerIndex) {
			DataManagement.Save();

			base.OnCancel(playerIndex);
		}

		// Invoked when the vibration entry gets selected or changed.
		void VibrationSelected(object sender, PlayerIndexEventArgs e) {
			DataManagement.CurrentGameData.Options.ToggleBoolValue("vibrationEnabled");
			SetMenuEntryText();
		}
		#endregion
	}
}
