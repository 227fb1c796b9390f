/*
 * Draws one row of a ranked results table: rank, player name, infection spread, win count and an
 * optional medal. The fonts are static and must be set with SetFont before Draw. Row 0 is the
 * header, drawn with the header font at y 233 with Rank shown as given; other rows turn Rank into
 * an ordinal. Each string is centred on a fixed x column by setting its origin to half its
 * measured size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.OtherScreens;
using Microsoft;

namespace CircuitGame.OtherScreens
{
	class TableEntry
	{
		private const float MedalScale = .25f;
		private string Rank;
		public string rank
		{
			get { return Rank; }
			set { Rank = value; }
		}
		private string PlayerName;
		private string InfectionSpread;
		private string TotalWinCount;
		private int NumTiles;
		private Texture2D Medal;
		/// <summary>
		/// Stays 9999 when the shorter constructor is used.
		/// </summary>
		public int numTiles
		{
			get { return NumTiles; }
		}

		private static SpriteFont font;
		private static SpriteFont TBlHeaderFont;

		public static void SetFont(SpriteFont sf, SpriteFont tbl)
		{
			font = sf;
			TBlHeaderFont = tbl;
		}

		/// <summary>
		/// Takes an integer and generated the appropriate ordinal extension string
		///  such as in converting 1 to 1st, 2 to 2nd, etc. Assumes to use English ordinal naming conventions
		/// </summary>
		/// <param name="num"></param>
		/// <returns></returns>
		public string AddOrdinal(int num)
		{
			// Endings depend on the last two digits: 11 to 13 always take th, so 112 gives 112th,
			// while 21 gives 21st and 102 gives 102nd.
			int lastTwo = Math.Abs(num % 100);
			if (lastTwo >= 11 && lastTwo <= 13)
				return num + "th";
			switch(num % 10)
			{
			case 1: return num + "st";
			case 2: return num + "nd";
			case 3: return num + "rd";
			default: return num + "th";
			}
		}

		Color PlayerColor;

		/// <summary>
		/// 9999 marks an entry with no tile count, which also stops Winstreak from being parsed.
		/// </summary>
		public TableEntry(int colorIndex, string rank, string playername, string infect, string wincount, Texture2D medal)
			: this(colorIndex, rank, playername, infect, wincount, medal, 9999)
		{
		}
		int Winstreak = -1;
		public TableEntry(int colorIndex, string rank, string playername, string infect, string wincount, Texture2D medal, int numtiles)
		{
			this.Rank = rank;
			this.PlayerName = playername;
			this.InfectionSpread = infect;
			this.TotalWinCount = wincount;

			// Winstreak is parsed only for a non-null wincount and a real tile count;
			// Convert.ToInt32 throws FormatException on non-numeric text.
			if (wincount != null)
				if (numtiles < 9999)
					this.Winstreak = Convert.ToInt32(wincount);

			this.Medal = medal;
			this.NumTiles = numtiles;
			// The default teal stays when colorIndex is negative.
			this.PlayerColor = new Color(74, 122, 126);
			if (colorIndex >= 0)
			{
				this.PlayerColor = Tom.playerColors[colorIndex];
			}
		}

		public TableEntry()
		{
			this.Rank = null;
			this.PlayerName = null;
			this.InfectionSpread = null;
			this.TotalWinCount = null;
			this.Medal = null;
			this.PlayerColor = new Color(74, 122, 126);
		}

		public void Draw(SpriteBatch batch, int row)
		{
			string toDraw = Rank;
			
			Vector2 yo = font.MeasureString(toDraw);

			Vector2 origin;
			
			float firstRowY = 229f;
			float rowSpacing = 49f;
			float scale = 1.0f;
			if (row == 0)
			{
				yo = TBlHeaderFont.MeasureString(toDraw);
				origin = yo * .5f;
				batch.DrawString(TBlHeaderFont, toDraw, new Vector2(231, 233), PlayerColor, 0, origin, 1f, SpriteEffects.None, 0);
				yo = TBlHeaderFont.MeasureString(PlayerName);
				origin = yo * .5f;

				batch.DrawString(TBlHeaderFont, PlayerName, new Vector2(420, 233), PlayerColor, 0, origin, 1.0f, SpriteEffects.None, 0);
				yo = TBlHeaderFont.MeasureString(InfectionSpread);
				origin = yo * .5f;

				batch.DrawString(TBlHeaderFont, InfectionSpread, new Vector2(673, 233), PlayerColor, 0, origin, 1.0f, SpriteEffects.None, 0);
				yo = TBlHeaderFont.MeasureString(TotalWinCount);
				origin = yo * .5f;

				batch.DrawString(TBlHeaderFont, TotalWinCount, new Vector2(933, 233), PlayerColor, 0, origin, 1.0f, SpriteEffects.None, 0);
				return;
			}
			
			// Non-header rows need Rank to hold an integer; Convert.ToInt32 turns a null string
			// into 0, which is shown as 0th.
			toDraw = AddOrdinal(Convert.ToInt32(Rank));
			yo = font.MeasureString(toDraw);
			origin = yo * .5f;

			// The row's Y position is 229 + 49 × row, so row 1 sits at 278.
			batch.DrawString(font, toDraw, new Vector2(231, firstRowY + rowSpacing * row), PlayerColor, 0, origin, scale, SpriteEffects.None, 0);
			yo = font.MeasureString(PlayerName);
			origin = yo * .5f;

			batch.DrawString(font, PlayerName, new Vector2(420, firstRowY + rowSpacing * row), PlayerColor, 0, origin, scale, SpriteEffects.None, 0);
			yo = font.MeasureString(InfectionSpread);
			origin = yo * .5f;

			// Body columns differ from the header: infection spread sits at x 655 against 673, win
			// count at 905 against 933, and the medal at 955, right of the win count.
			batch.DrawString(font, InfectionSpread, new Vector2(655, firstRowY + rowSpacing * row), PlayerColor, 0, origin, scale, SpriteEffects.None, 0);
			if (Medal != null)
			{
				// The medal is centred on its point and drawn at MedalScale, a quarter of its
				// size.
				origin = new Vector2(Medal.Width, Medal.Height) * .5f;
				batch.Draw(Medal, new Vector2(955, firstRowY + rowSpacing * row), null, Color.White, 0, origin, MedalScale, SpriteEffects.None, 0);
			}
			yo = font.MeasureString(TotalWinCount);
			origin = yo * .5f;
			batch.DrawString(font, TotalWinCount, new Vector2(905, firstRowY + rowSpacing * row), PlayerColor, 0, origin, scale, SpriteEffects.None, 0);
		}
	} // class TableEntry
} // namespace
