/*
 * Draws a small rotating spinner with a caption near the bottom-right corner of the back buffer,
 * as a game component that can hide itself after a set time. Reset loads the countdown from
 * autoKillDuration and restarts the rotation, and Update runs that countdown only while
 * autoKillIcon is set. RefreshingIcon reuses the same drawing with its own caption, scale, tint
 * and a given icon position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using static CircuitGame.HelperRoutines.CommonGraphicRoutines;

namespace CircuitGame.OtherScreens
{
	class SavingIcon : DrawableGameComponent
	{
		/// <summary>
		/// Ten degrees in radians, added once per Update call, so the spin speed follows the frame
		/// rate.
		/// </summary>
		const float ROTATION_SPEED_RAD = 10*(float)(Math.PI/180);

		protected string	savingMessage = "saving...";

		protected Vector2	iconPosition = Vector2.Zero;
		private Vector2		iconOrigin = Vector2.Zero;
		protected Vector2	messagePosition = Vector2.Zero;
		private Vector2		messageOrigin = Vector2.Zero;

		protected float		scaleIcon = 0.75f;
		protected float		scaleText = 0.5f;
		protected Color		tintColorIcon = new Color(0, 128, 0, 150);
		protected Color		tintColorMessage = new Color(128, 128, 128, 150);

		private ScreenManager		screenManager;
		private Texture2D			iconTexture;
		private float				rotation = 0;

		protected bool _autoKillIcon = false;
		public bool autoKillIcon { get { return _autoKillIcon; } set { _autoKillIcon = value; } }

		protected double	autoKillTimer = 0;
		protected double	_autoKillDuration = 1.0;
		public double autoKillDuration { get { return _autoKillDuration; } set { _autoKillDuration = value; } }

		public static List<string> GetAssetNameList()
		{
			return (new List<string>()
			{
				"spinner"
			});
		}


		public SavingIcon(ScreenManager screenManager)
			: base(screenManager.Game)
		{
			this.screenManager = screenManager;
		}

		public override void Initialize()
		{
			Vector2 messageSize = screenManager.Font.MeasureString(savingMessage);

			iconTexture = BackgroundAssetLoader.GetTexture("spinner");
			// The icon's centre sits half its unscaled width in from the right edge. Vertically it
			// sits above the caption by half the caption's height.
			iconPosition.X = base.Game.GraphicsDevice.PresentationParameters.BackBufferWidth - iconTexture.Width / 2;
			iconPosition.Y = (base.Game.GraphicsDevice.PresentationParameters.BackBufferHeight - iconTexture.Height * scaleIcon / 2) - messageSize.Y / 2;
			messagePosition.X = iconPosition.X;
			// The caption's centre lies 4 pixels below the lower half of the scaled icon.
			messagePosition.Y = iconPosition.Y + iconTexture.Height * scaleIcon / 2 + 4;
			iconOrigin.X = iconTexture.Width / 2;
			iconOrigin.Y = iconTexture.Height / 2;
			messageOrigin.X = messageSize.X / 2;
			messageOrigin.Y = messageSize.Y / 2;

			// Both tints are converted once here, so a subclass must set its colours before this
			// call.
			tintColorIcon = CommonGraphicRoutines.PreMultiplyAlpha(tintColorIcon);
			tintColorMessage = CommonGraphicRoutines.PreMultiplyAlpha(tintColorMessage);

			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			if (autoKillIcon)
			{
				autoKillTimer -= gameTime.ElapsedGameTime.TotalSeconds;

				// The timer starts at 0, so with autoKillIcon on and no Reset, the icon hides on
				// the first update.
				if (autoKillTimer <= 0)
				{
					Enabled = false;
					Visible = false;
				}
			}

			rotation = rotation + ROTATION_SPEED_RAD;

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			// Opens and closes its own SpriteBatch, so it has to be drawn outside any other
			// Begin/End pair.
			screenManager.SpriteBatch.Begin();

			screenManager.SpriteBatch.Draw(iconTexture, iconPosition, null, tintColorIcon, rotation, iconOrigin, scaleIcon, SpriteEffects.None, 0);
			screenManager.SpriteBatch.DrawString(screenManager.Font, savingMessage, messagePosition, tintColorMessage, 0, messageOrigin, scaleText, SpriteEffects.None, 0);

			screenManager.SpriteBatch.End();

			base.Draw(gameTime);
		}

		public void Reset()
		{
			rotation = 0;
			autoKillTimer = autoKillDuration;
		}
	}

	class RefreshingIcon : SavingIcon
	{
		private Vector2 position = Vector2.Zero;

		public RefreshingIcon(Vector2 position)
			: base(ScreenManager.GetInstance())
		{
			this.position = position;
			savingMessage = "refreshing...";
			scaleIcon = 1;
			scaleText = 0.1f;
		}

		public override void Initialize()
		{
			// Set before base.Initialize so that the base premultiplies it.
			tintColorIcon = new Color(50, 50, 50, 75);

			base.Initialize();
			// Replaces only the icon position after the base has computed it; the caption keeps
			// the position the base gave it.
			iconPosition = position;
		}
	}
}
