using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using CircuitGame.HelperRoutines;
using CircuitGame.GameStateData;

namespace CircuitGame
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    public class MenuEntry
    {
        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        /// <remarks>
        /// The entries transition out of the selection effect when they are deselected.
        /// </remarks>
        float selectionFade;

        /// <summary>
        /// These factors multiply the base 0.8 scale, so a header or multi-column item draws at 0.8
        /// * 0.75 = 0.6 of the font size, and GetHeight must use the same factor or rows will
        /// overlap.
        /// </summary>
        private const float SCALE_DESCVALUE = 0.75f;
        private const float SCALE_MULTICOL_HEADER = 0.75f;
        private const float SCALE_MULTICOL_ITEM = 0.75f;

        #region section of new menu stuff
        private string _text = string.Empty;
        /// <summary>
        /// #1 
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        private string _value = string.Empty;
        /// <summary>
        /// #2 
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        private string _value2 = string.Empty;
        /// <summary>
        /// #4 - value representing wins
        /// </summary>
        public string Value2
        {
            get { return _value2; }
            set { _value2 = value; }
        }

        private string _value3 = string.Empty;
        /// <summary>
        /// #5 - value representing losses
        /// </summary>
        public string Value3
        {
            get { return _value3; }
            set { _value3 = value; }
        }

        private bool _focusable = true;
        /// <summary>
        /// #6  Focusable is used in the table-layout where we need to handle more complex 
        /// display situations.
        /// </summary>
        public bool Focusable
        {
            get { return _focusable; }
            set { _focusable = value; }
        }

        private bool _visible = true;
        /// <summary>
        /// #7 Visible is used in the table-layout where we need to handle more complex 
        /// display situations.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        private bool _valueIsDesc = false;
        /// <summary>
        /// #8 
        /// </summary>
        public bool ValueIsDesc
        {
            get { return _valueIsDesc; }
            set { _valueIsDesc = value; }
        }
        private bool _entryIsMultiColumnHeader = false;
        /// <summary>
        /// #9 
        /// </summary>
        public bool EntryIsMultiColumnHeader
        {
            get { return _entryIsMultiColumnHeader; }
            set { _entryIsMultiColumnHeader = value; }
        }
        private bool _entryIsMultiColumnItem = false;
        /// <summary>
        /// #10 
        /// </summary>
        public bool EntryIsMultiColumnItem
        {
            get { return _entryIsMultiColumnItem; }
            set { _entryIsMultiColumnItem = value; }
        }
        private object _tag = null;
        /// <summary>
        /// #11 added a protected Tag so that every class's OnSelectEntry can have a default
        /// tag in the event this is a sub-screen (like a delete-confirmation on some
        /// single-entry sub-screen).
        /// </summary>
        public object tag
        {
            get { return _tag; }
            protected set { _tag = value; }
        }
        private bool _locked = false;
        /// <summary>
        /// #12  Tracks the menu entry lock state
        /// </summary>
        public bool Locked
        {
            get { return _locked; }
            set { _locked = value; }
        }
        private Texture2D _iconNormal = null; // the default image to show if not locked
        /// <summary>
        /// #13 Used for screens with a ListWithImageBox layout. Shows a normal image above the 
        /// entry. Intentionally hidden here -- screen code must show these icons.
        /// </summary>
        public Texture2D IconNormal
        {
            get { return _iconNormal; }
            set { _iconNormal = value; }
        }
        private Texture2D _iconLocked = null; // the image to show if locked
        /// <summary>
        /// #14 Used for screens with a ListWithImageBox layout. Shows the locked image above
        /// the entry. Intentionally hidden here -- screen code must show these icons.
        /// </summary>
        public Texture2D IconLocked
        {
            get { return _iconLocked; }
            set { _iconLocked = value; }
        }
        #endregion

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;
        /// <summary>
        /// Event raised when the menu entry is incremented.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Incremented;
        /// <summary>
        /// Event raised when the menu entry is decremented.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Decremented;

        /// <summary>
        /// Keep scale and scaleVector equal; GetHeight measures rows with scale while Draw renders
        /// with scaleVector.
        /// </summary>
        float scale = 0.8f;
        Vector2 scaleVector = new Vector2(0.8f, 0.8f);
        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // Only Selected passes the tag through; Incremented and Decremented send no tag.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex, tag));
        }
        protected internal void OnIncrement(PlayerIndex playerIndex)
        {
            // The sound plays only when a handler is attached, so an entry with no increment
            // behaviour stays silent.
            if (Incremented != null)
            {
                GameAudio.PlaySFX(SFXtracks.MenuSelect);
                Incremented(this, new PlayerIndexEventArgs(playerIndex));
            }
        }
        protected internal void OnDecrement(PlayerIndex playerIndex)
        {
            if (Decremented != null)
            {
                GameAudio.PlaySFX(SFXtracks.MenuSelect);
                Decremented(this, new PlayerIndexEventArgs(playerIndex));
            }
        }

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
            : this(text, null)
        {
        }

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text, object tag)
        {
            // The one-argument constructor passes a null tag, so handlers must accept a null Tag
            // in PlayerIndexEventArgs.
            this.Text = text;
            this.tag = tag;
        }


        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // At 60 frames per second fadeSpeed is about 0.067, so a full fade from 0 to 1 takes a
            // quarter of a second; the clamps keep selectionFade within 0..1.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }


        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            // An invisible entry draws nothing, but it still takes up height through GetHeight.
            if (Visible)
            {
                // Obtain colors based on menu type, selected state, and locked status...
                Color textColor = Color.White;  // default color, so I can see if something is wrong
                Color valueColor = Color.White;
                Color imageColor = Color.White;  

                // In the table layout the multi-column flags take priority over Locked, so a
                // locked header still uses the header color.
                if (screen.menuLayout == MenuScreen.MenuLayoutEnum.Table)
                {
                    if (EntryIsMultiColumnHeader || EntryIsMultiColumnItem) // If this is a header
                    {
                        //so if this is a multicol contest entry, ignore the other stuff
                        if (EntryIsMultiColumnHeader) // If it's a MultiColHeader...
                        {
                            textColor = MultiColumnHeaderColor;
                        }
                        else // if (EntryIsMultiColumnItem)  // If it's a MultiColItem...
                        {
                            textColor = MultiColumnItemColor;
                        }
                    }
                    else if (Locked)
                    {
                        // Locked coloring for a table-layout screen's item entry...
                        textColor = isSelected ? LockedSelectedColor : LockedColor;
                    }
                    else
                    {
                        // Standard coloring for a table-layout screen's item entry...
                        textColor = isSelected ? SelectedColor : UnselectedColor;
                    }
                }
                else if (Locked)
                {
                    // Locked coloring for a default-layout screen's item entry...
                    textColor = isSelected ? LockedSelectedColor : LockedColor;
                }
                else
                {
                    // Standard coloring for a default-layout screen's item entry...
                    textColor = isSelected ? SelectedColor : UnselectedColor;
                }


                // The ValueIsDesc check determines if this table value field has different colors.
                if (screen.menuLayout == MenuScreen.MenuLayoutEnum.Table && ValueIsDesc)
                {
                    if (EntryIsMultiColumnHeader || EntryIsMultiColumnItem) // If this is a header...
                    {
                        if (EntryIsMultiColumnHeader)
                        {
                            valueColor = MultiColumnHeaderColor;
                        }
                        else
                        {
                            valueColor = MultiColumnItemColor;
                        }
                    }
                    else
                    {
                        // Description values of a table-layout screen's item entry are greyed...
                        valueColor = isSelected ? LockedSelectedColor : LockedColor;
                    }
                }
                else
                {
                    // basically, just have the value color be the same as the item color, which you've
                    // got.  Textcolor is already known to be the item color.
                    valueColor = textColor;
                }

                // The alpha is set before premultiplying so that RGB is scaled by the screen
                // transition; setting A afterwards would leave the colors at full brightness.
                byte fade = screen.TransitionAlpha;
                textColor.A = fade;
                valueColor.A = fade;
                imageColor.A = fade;

                textColor = CommonGraphicRoutines.PreMultiplyAlpha(textColor);
                valueColor = CommonGraphicRoutines.PreMultiplyAlpha(valueColor);
                imageColor = CommonGraphicRoutines.PreMultiplyAlpha(imageColor);

                ScreenManager screenManager = screen.ScreenManager;
                SpriteBatch spriteBatch = screenManager.SpriteBatch;
                SpriteFont font = screenManager.menuFont30;

                // With a vertical origin at half the line spacing, position.Y marks the vertical
                // center of the text, and the highlight bar uses the same origin to stay aligned.
                Vector2 origin = new Vector2(0, (float)(font.LineSpacing / 2));

                switch (screen.menuLayout)
                {
                    case MenuScreen.MenuLayoutEnum.Default:
                        DrawHighlightBar(screen, position, origin, isSelected, gameTime, spriteBatch, imageColor);

                        spriteBatch.DrawString(font, Text, position, textColor, 0,
                                               origin, scaleVector, SpriteEffects.None, 0);

                        break;

                    case MenuScreen.MenuLayoutEnum.Table:
                        Vector2 textScaleVector = scaleVector;
                        Vector2 descScaleVector = scaleVector;

                        if (EntryIsMultiColumnHeader)
                        {
                            textScaleVector *= SCALE_MULTICOL_HEADER;
                            descScaleVector = textScaleVector;
                        }
                        else if (EntryIsMultiColumnItem)
                        {
                            textScaleVector *= SCALE_MULTICOL_ITEM;
                            descScaleVector = textScaleVector;
                        }
                        else if (ValueIsDesc)
                        {
                            descScaleVector *= SCALE_DESCVALUE;
                        }

                        // Every column is shifted by the same transitionOffset, so the columns
                        // slide together: 256 px to the left while transitioning on, and 512 px to
                        // the right otherwise.
                        position.X = screen.col1Position;

                        if (screen.ScreenState == ScreenState.TransitionOn)
                        {
                            position.X -= screen.transitionOffset * 256;
                        }
                        else
                        {
                            position.X += screen.transitionOffset * 512;
                        }

                        DrawHighlightBar(screen, position, origin, isSelected, gameTime, spriteBatch, imageColor);

                        spriteBatch.DrawString(font, Text, position, textColor, 0,
                                               origin, textScaleVector, SpriteEffects.None, 0);

                        position.X = screen.col2Position;

                        if (screen.ScreenState == ScreenState.TransitionOn)
                        {
                            position.X -= screen.transitionOffset * 256;
                        }
                        else
                        {
                            position.X += screen.transitionOffset * 512;
                        }

                        spriteBatch.DrawString(font, Value, position, valueColor, 0,
                                               origin, descScaleVector, SpriteEffects.None, 0);

                        // Value2 and Value3 are drawn only for multi-column rows; on ordinary
                        // table rows they are ignored.
                        if (EntryIsMultiColumnHeader || EntryIsMultiColumnItem)
                        {
                            position.X = screen.col3Position;

                            if (screen.ScreenState == ScreenState.TransitionOn)
                            {
                                position.X -= screen.transitionOffset * 256;
                            }
                            else
                            {
                                position.X += screen.transitionOffset * 512;
                            }

                            spriteBatch.DrawString(font, Value2, position, valueColor, 0,
                                                   origin, descScaleVector, SpriteEffects.None, 0);

                            position.X = screen.col4Position;

                            if (screen.ScreenState == ScreenState.TransitionOn)
                            {
                                position.X -= screen.transitionOffset * 256;
                            }
                            else
                            {
                                position.X += screen.transitionOffset * 512;
                            }

                            spriteBatch.DrawString(font, Value3, position, valueColor, 0,
                                                   origin, descScaleVector, SpriteEffects.None, 0);
                        }

                        break;

                    case MenuScreen.MenuLayoutEnum.ImageTable:
                        position.X = screen.col1Position;

                        if (screen.ScreenState == ScreenState.TransitionOn)
                        {
                            position.X -= screen.transitionOffset * 256;
                        }
                        else
                        {
                            position.X += screen.transitionOffset * 512;
                        }

                        // With no icon for the current lock state, no image is drawn, but the text
                        // still goes in column 2.
                        Texture2D imageToShow = null;
                        if (Locked)
                        {
                            imageToShow = IconLocked;
                        }
                        else
                        {
                            imageToShow = IconNormal;
                        }

                        if (imageToShow != null)
                        {
                            // bécause instead of DRAWING the image, you use a custom SpriteBatch.DRAW line to
                            // draw it into a Rectangle, duh
                            Rectangle iconRect = Rectangle.Empty;
                            iconRect.X = (int)position.X;
                            // The Y offset is about half the 56 px height, which centers the icon
                            // on the text line, since position.Y is the text center.
                            iconRect.Y = (int)position.Y - 28;
                            // these are actually the size of the image on disk as exported in Photoshop
                            iconRect.Width = 100;
                            iconRect.Height = 56;

                            spriteBatch.Draw(imageToShow, iconRect, imageColor);
                        }

                        position.X = screen.col2Position;

                        if (screen.ScreenState == ScreenState.TransitionOn)
                        {
                            position.X -= screen.transitionOffset * 256;
                        }
                        else
                        {
                            position.X += screen.transitionOffset * 512;
                        }

                        DrawHighlightBar(screen, position, origin, isSelected, gameTime, spriteBatch, imageColor);
                        spriteBatch.DrawString(font, Text, position, textColor, 0,
                                               origin, scaleVector, SpriteEffects.None, 0);
                        break;

                    case MenuScreen.MenuLayoutEnum.ListWithImageBox:
                        position.X = screen.col1Position;

                        if (screen.ScreenState == ScreenState.TransitionOn)
                        {
                            position.X -= screen.transitionOffset * 256;
                        }
                        else
                        {
                            position.X += screen.transitionOffset * 512;
                        }

                        DrawHighlightBar(screen, position, origin, isSelected, gameTime, spriteBatch, imageColor);
                        spriteBatch.DrawString(font, Text, position, textColor, 0,
                                               origin, scaleVector, SpriteEffects.None, 0);


                        // Only the selected entry draws the preview, at the fixed Y of 230, so
                        // every entry in the list shares one preview area.
                        if (isSelected)
                        {
                            Texture2D previewImage;
                            previewImage = null;
                            if (Locked)
                            {
                                previewImage = IconLocked;
                            }
                            else
                            {
                                previewImage = IconNormal;
                            }

                            position.X = screen.col2Position;

                            if (screen.ScreenState == ScreenState.TransitionOn)
                            {
                                position.X -= screen.transitionOffset * 256;
                            }
                            else
                            {
                                position.X += screen.transitionOffset * 512;
                            }

                            if (previewImage != null)
                            {
                                // bécause instead of DRAWING the image, you use a custom SpriteBatch.DRAW line to
                                // draw it into a Rectangle, duh
                                Rectangle iconRect = Rectangle.Empty;
                                iconRect.X = (int)position.X;
                                iconRect.Y = 230;
                                
                                // these are actually the size of the image on disk as exported in Photoshop
                                iconRect.Width = 667;
                                iconRect.Height = 375;

                                spriteBatch.Draw(previewImage, iconRect, imageColor);
                            }
                        }
                        break;
                }
            }
        }

        private void DrawHighlightBar(MenuScreen screen, Vector2 position, Vector2 origin, bool isSelected, GameTime gameTime, SpriteBatch spriteBatch, Color colorImage)
        {
            if (isSelected)
            {

                Vector2 hlPosition = position;
                Texture2D imageToShow = null;
                // Any highlight type not listed here leaves imageToShow null, and no bar is drawn.
                switch (screen.highlightBarType)
                {
                    case MenuScreen.HighlightBarTypeEnum.DefaultBar:
                        // The bar starts 150 px to the left of the text position and is drawn at
                        // scale 1, unlike the text.
                        hlPosition.X -= 150;
                        imageToShow = MenuScreen.hlBarDefault;
                        break;
                    case MenuScreen.HighlightBarTypeEnum.MainMenuBar:
                        hlPosition.X -= 150;
                        imageToShow = MenuScreen.hlBarMainMenu;
                        break;
                    case MenuScreen.HighlightBarTypeEnum.ExtraVideoBar:
                        hlPosition.X -= 150;
                        imageToShow = MenuScreen.hlBarExtrasVideo;
                        break;
                }

                if (imageToShow != null)
                {
                    spriteBatch.Draw(imageToShow, hlPosition, null, colorImage, 0, origin, 1f, SpriteEffects.None, 0);
                }
            }
        }

        public virtual int GetHeight(MenuScreen screen)
        {
            int height = 0;
            // Each row gets 12 px of extra padding. For example, a 40 px line spacing gives
            // (int)(40 * 0.6) + 12 = 36 for header and item rows, and (int)(40 * 0.8) + 12 = 44
            // for other rows.
            if (EntryIsMultiColumnHeader)
            {
                // Additional pixel height above and below every item to provide
                // safe space for clickability.
                height = (int)(screen.ScreenManager.menuFont30.LineSpacing * (scale * MenuEntry.SCALE_MULTICOL_HEADER)) + 12;

            }
            else if (EntryIsMultiColumnItem)
            {
                height = (int)(screen.ScreenManager.menuFont30.LineSpacing * (scale * MenuEntry.SCALE_MULTICOL_ITEM)) + 12;
            }
            else
            {
                height = (int)(screen.ScreenManager.menuFont30.LineSpacing * scale) + 12;
            }

            return height;
        }

        static readonly Color SelectedColor = new Color(150, 255, 0);
        static readonly Color UnselectedColor = new Color(45, 77, 0);
        static readonly Color LockedColor = new Color(75, 75, 75);
        static readonly Color LockedSelectedColor = new Color(150, 150, 150);
        /// <summary>
        /// Color's int constructor clamps each channel to 255, so the 270 values give plain white.
        /// </summary>
        static readonly Color MultiColumnHeaderColor = new Color(270, 270, 270);
        static readonly Color MultiColumnItemColor = new Color(180, 180, 180);


    }
}
