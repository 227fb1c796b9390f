/*
 * Holds a fixed number of background layers, each a list of LayerComponent items, and passes
 * Update and Draw to every item, layer 0 first. A derived class fills the layers in its Initialize
 * override through AddElement, then calls base.Initialize to set isInitalized.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace CircuitGame.GameScreens
{
    public class AnimatedBG
    {
        // a group of layered "layers"

        private List<List<LayerComponent>> BGLayers;
        public bool isInitalized;

        // default constructor not usable
        private AnimatedBG()
        {
        }

        public AnimatedBG( int NumLayersInBG )
        {
            // Each slot gets its own empty list, so AddElement can index any layer from 0 to
            // NumLayersInBG-1; for 6 layers, indexes 0..5.
            BGLayers = new List<List<LayerComponent>>( NumLayersInBG );
            for ( int i = 0; i < NumLayersInBG; i++)
            {
                var newList = new List<LayerComponent>();
                BGLayers.Add( newList );
            }
        }


        public virtual void Initialize()
        {
            isInitalized = true;
        }

        public void Update( GameTime gameTime )
        {
            // call all component Updates
            foreach ( var layer in BGLayers )
            {
                foreach ( var lc in layer )
                {
                    lc.Update( gameTime );
                }
            }
        }

        /// <summary>
        /// The caller's SpriteBatch must already be begun.
        /// </summary>
        public void DrawInBatch( SpriteBatch spriteBatch, GameTime gameTime )
        {
            // assume batch is already open
            foreach ( var layer in BGLayers )
            {
                foreach ( var lc in layer )
                {
                    lc.Draw( spriteBatch );
                }
            }
        }

        // derived classes implement init
        // all handled within the derived class
        protected void AddElement( LayerComponent element, int bgLayer )
        {
            // A bgLayer outside the constructor's range throws from the List indexer.
            this.BGLayers[bgLayer].Add( element );
        }
    }
}
