/*
 * Runs a short flickering shader glitch on one chosen schematic and draws sprites through that
 * shader. SetSchematic picks the schematic and starts a pulse cycle. Update counts a timer down
 * and flips the glitch strength between full and zero. Draw ends the caller's open SpriteBatch,
 * restarts it with the glitch effect, draws one sprite and, when glitchyness is positive, restarts
 * it again without the effect. Only the sprite whose schematicIndex matches the chosen one gets
 * the popping flag; others go through the shader with it off.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
    public class SchematicGlitchEffect
    {
        #region Fields 
        Random rnd = new Random();

        Effect glitchEffect;
        Texture2D glitchTexture;

        GraphicsDevice graphics;

        bool isPopping = false;
        bool isOn = false;
        bool isGlitching = false;
        int schematicIndex = -1;

        double popDelay = 1.0d;
        double popOnDuration = 0.16f;
        double popOffDuration = 0.01f;
        double popTimer;

        int maxPopCount = 4;
        int currentPopCount;

        float maxGlitch = 0.08f;
        float currentGlitch;
        #endregion

        /// <summary>
        /// Names the one texture the constructor fetches with GetTexture.
        /// </summary>
        public static List<String> GetAssetNameList()
        {
            return new List<String>
            {
                "Map/Schematics/horizGlitchNoise"
            };
        }
        #region Constructor

        public SchematicGlitchEffect(GraphicsDevice graphics, ContentManager content)
        {
            this.graphics = graphics;
            this.glitchEffect = content.Load<Effect>("effects/schematicGlitch");
            this.glitchTexture = CommonFileRoutines.BackgroundAssetLoader.GetTexture("Map/Schematics/horizGlitchNoise");
            // SetSchematic overwrites this value before Update counts it down.
            this.popTimer = popDelay;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// An index of -1 or less stops the cycle but leaves isPopping, isOn and currentGlitch as
        /// they were. currentPopCount is not reset here, so restarting mid-cycle leaves fewer
        /// pulses.
        /// </summary>
        public void SetSchematic(int schematicIndex)
        {
            this.schematicIndex = schematicIndex;

            if (this.schematicIndex > -1)
            {
                isGlitching = true;
                isPopping = true;
                isOn = true;
                currentGlitch = maxGlitch;
                popTimer = popOnDuration;
            }
            else
            {
                isGlitching = false;
            }
        }

        /// <summary>
        /// Logic and animate the effect
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            //If we're not glitching, no reason to go any
            //farther in this routine.
            if (isGlitching)
            {
                //Update our timers, etc.
                popTimer -= gameTime.ElapsedGameTime.TotalSeconds;

                //Update our all-important current glitch amount that
                //actually causes the pixles to 'glitch around' on-screen
                if (popTimer <= 0.0d)
                {
                    // A pulse is counted as each on phase ends. With the defaults the cycle runs
                    // on 0.16 s, off 0.01 s, on, off, on, off, on; after the fourth on phase the
                    // count reaches 4 and the glitch stops, about 0.67 s in all.
                    if (isOn)
                    {
                        currentPopCount++;
                    }

                    if (currentPopCount >= maxPopCount)
                    {
                        //We're done glitching
                        isGlitching = false;
                        isPopping = false;
                        popTimer = popDelay;
                        currentGlitch = 0.0f;
                        currentPopCount = 0;
                    }
                    else if (isOn)
                    {
                        isOn = false;
                        // The new duration replaces the timer rather than adding to it, so any
                        // overshoot past zero in a long frame is dropped.
                        popTimer = popOffDuration;
                        currentGlitch = 0f;
                    }
                    else
                    {
                        isOn = true;
                        popTimer = popOnDuration;
                        currentGlitch = maxGlitch;
                    }
                }
            }
        }

        /// <summary>
        /// Extends an exisitng spritebatch.Draw routine to conditionally use
        /// a glitchy shader effect. This method BEGINS and ENDS the underlying
        /// spritebatch instance and restarts with its original settings.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Vector2 origin, float glitchyness, float angle, float scale, SpriteEffects SE, Color glitchColor, GameTime gameTime, Matrix transform, int schematicIndex)
        {
            // Rectangle.Empty makes the other overload draw the whole texture.
            Draw(spriteBatch, texture, position, origin, glitchyness, angle, scale, SE, glitchColor, gameTime, transform, Rectangle.Empty, schematicIndex);
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Vector2 origin, float glitchyness, float angle, float scale, SpriteEffects SE, Color tintColor, GameTime gameTime, Matrix transform, Rectangle destRect, int schematicIndex)
        {
            BeginEffect(spriteBatch, gameTime, transform);

            //Only have the schematic glitch if it's actually the one glitching.
            if(schematicIndex == this.schematicIndex)
            {
                glitchEffect.Parameters["xIsPopping"].SetValue(isPopping);
            }
            else
            {
                glitchEffect.Parameters["xIsPopping"].SetValue(false);
            }

            // destRect goes into SpriteBatch.Draw's source rectangle slot, so it selects a region
            // of the texture.
            if (destRect == Rectangle.Empty)
            {
                spriteBatch.Draw(texture, position, null, tintColor, angle, origin, scale, SE, 0.1f);
            }
            else
            {
                spriteBatch.Draw(texture, position, destRect, tintColor, angle, origin, scale, SE, 0.1f);
            }

            // With glitchyness zero or below, the batch stays open with glitchEffect, so the
            // caller's next draws go through the shader until the caller ends it.
            if (glitchyness > 0.0f)
            {
                EndEffect(spriteBatch, transform);
            }
        }

        private void BeginEffect(SpriteBatch spriteBatch, GameTime gameTime, Matrix transform)
        {
            // The caller must have begun the batch. Slot 1 carries the noise texture for the
            // shader, while SpriteBatch binds the sprite itself to slot 0.
            spriteBatch.End();

            //Set up our sampler texture, shader, params, and restart
            //our spritebatch with the new shader
            graphics.Textures[1] = glitchTexture;
            glitchEffect.CurrentTechnique = glitchEffect.Techniques["HorizGlitch"];
            glitchEffect.Parameters["time"].SetValue((float)gameTime.TotalGameTime.TotalSeconds);
            // The shader takes currentGlitch as Update last left it.
            glitchEffect.Parameters["xGlitchFactor"].SetValue(currentGlitch);

            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, glitchEffect, transform);
        }

        public void EndEffect(SpriteBatch spriteBatch, Matrix transform)
        {
            //Stop the existing shader and restart the spritebatch without the effect.
            spriteBatch.End();

            // The batch restarts with fixed settings (BackToFront, AlphaBlend and the given
            // transform), not with whatever the caller first used.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, transform);
        }
        #endregion
    }
}
