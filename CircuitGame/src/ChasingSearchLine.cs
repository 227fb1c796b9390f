/*
 * Moves a searcher over the board grid one node at a time toward a randomly chosen active Tom, or
 * toward the board centre when there is none. When idle and past its start delay, UpdatePosition
 * picks a step with getNextNode, interpolates the screen position between node centres with
 * moveParam, and commits boardPosition on arrival. Board nodes carry enemy markers: getNextNode
 * moves this searcher's marker to the destination before the walk begins, getValidOffset steers
 * around marked nodes, and destroy clears the marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace CircuitGame
{
	public class ChasingSearchLine : SearchLine
	{
		Vector2 nextBoardPos;
		/// <summary>
		/// Keeps the spawn centre, since startscreenPosition is overwritten with the start of every
		/// step; respawn restores it.
		/// </summary>
		Vector2 realStartScreenPosition = Vector2.Zero;
		Vector2 destScreenPosition;
		float moveParam;
		bool moving;

		Tom chaseWorm;
		Random rand = new Random();

		public ChasingSearchLine(Board gameBoard, List<Tom> worms, Vector2 startBoardPos, float speed, float scale,
			int numEnergy, int ID) : base(gameBoard, worms, startBoardPos, speed, scale, numEnergy, ID)
		{
			startscreenPosition = ScreenSafe.MakeScreenSafe(board.getNode(startBoardPos).screenPositionC);
			realStartScreenPosition = startscreenPosition;
			boardPosition = startBoardPos;
		}

		public override Texture2D Texture
		{
			get
			{
				return texture;
			}

			set
			{
				texture = value;
				origin = new Vector2(texture.Width / 2, texture.Height / 2);
			}
		}

		public override void Initialize()
		{
			base.Initialize();

			// chooseWorm picks uniformly from board.GetActiveOnBoardToms() whatever arguments it
			// gets, so the true flag has no effect.
			chaseWorm = chooseWorm(worms, true);
			moving = false;
			boardPosition = startBoardPosition;
			moveParam = 0;
		}

		public static new void LGC(ContentManager content, GraphicsDevice graphics)
		{
			SearchLine.glitchEffect = new GlitchEffect(graphics, content, true);
		}

		public override void UpdatePosition(GameTime gameTime)
		{
			//if it's not trapped, move normally
			if (!trapped && !starting)
			{
				if (!moving && startDelay <= 0)
				{
					// Retarget when the current target is gone, disabled or standing on a safe
					// component; the new pick may still be null.
					if (chaseWorm == null || !chaseWorm.isEnabled() || chaseWorm.currentGraphComp.isSafe())
					{
						chaseWorm = chooseWorm(worms, false);
					}
					
					// getNextNode also moves the node enemy marker, so it runs once per step
					// rather than every frame.
					nextBoardPos = getNextNode(chaseWorm).boardPosition;

					// A zero step leaves moving false, so the choice is retried on the next frame.
					if(nextBoardPos != boardPosition)
					{
						startscreenPosition = screenPosition;
						destScreenPosition = ScreenSafe.MakeScreenSafe(board.getNode(nextBoardPos).screenPositionC);
						// Velocity only feeds reOrient and the broadcast; the position itself
						// comes from moveParam.
						velocity = speed*Vector2.Normalize(destScreenPosition - startscreenPosition);
						reOrient();

						moving = true;
					}
					
					
				}
				else
				{
					// Each step takes the same time whatever the node spacing: with speed 200 and
					// a 1/60 s frame, moveParam grows by about 0.033 per frame, so a step lasts 30
					// frames.
					moveParam += (speed*(float)gameTime.ElapsedGameTime.TotalSeconds/100);

					if (moveParam < 1.0f)
					{
						screenPosition = startscreenPosition + moveParam*(destScreenPosition - startscreenPosition);
					}
					else
					{
						screenPosition = destScreenPosition;
						boardPosition = nextBoardPos;
						moveParam = 0;
						moving = false;


					}
				}

				Vector2 prevScreenPosition = screenPosition;
				prevScreenPosition.X += (texture.Width/2);
				prevScreenPosition.Y += (texture.Height/2);
				BroadcastLocationAndVelocity(prevScreenPosition, velocity);

			}
			else
			{
				if(starting)
				startTimer.Update(gameTime);
			}
		}

		public override void respawn()
		{
			// Reset before base.respawn runs, so the spawn centre is restored rather than the
			// start of the last step.
			startscreenPosition = realStartScreenPosition;
			base.respawn();
		}

		public override void destroy(Vector2 boardPosition, SearchLine otherSearcher, Color stickyColor)
		{
			board.getNode(boardPosition).removeEnemy();
			base.destroy(boardPosition, otherSearcher, stickyColor);
		}

		private Tom chooseWormOld(List<Tom> worms, bool random)
		{
			
			if (random)
			{
				//pick one worm to follow
				int index = rand.Next(0, worms.Count);
				return worms[index];
			}
			else
			{
				foreach (Tom tom in worms)
				{
					//pick the first worm that's enabled and unsafe
					if (tom.isEnabled() && !tom.currentGraphComp.isSafe())
					{
						return tom;
					}
				}
				return null;
			}
		}

		private Tom chooseWorm(List<Tom> worms, bool random)
		{
			List<Tom> validWorms = board.GetActiveOnBoardToms();
			if (validWorms != null && validWorms.Count > 0)
			{
				// A null or empty list yields null, which makes getNextNode head for the board
				// centre.
				int index = rand.Next(0, validWorms.Count);
				return validWorms[index];
			}
			else
			{
				return null;
			}
		}

		private bool wormClose(List<Tom> worms)
		{
			foreach (Tom tom in worms)
			{
				if (tom.isEnabled() && !tom.currentGraphComp.isSafe() &&
					Math.Abs(tom.BoardPosition.X - boardPosition.X) + Math.Abs(tom.BoardPosition.Y - boardPosition.Y) <= 2)
				{
					return true;
				}
			}
			return false;
		}

		private Node getNextNode(Tom chaseWorm)
		{
			Vector2 targetPosition;
			if (chaseWorm == null)
			{
				// Integer truncation picks the centre node, so a 9 by 7 board aims at (4, 3).
				targetPosition = new Vector2((int)(board.boardDimension.X / 2), (int)(board.boardDimension.Y / 2));
			}
			else
			{
				targetPosition = chaseWorm.BoardPosition;
			}
			Vector2 nextMove;
			int xDiff = (int)(targetPosition.X - boardPosition.X);
			int yDiff = (int)(targetPosition.Y - boardPosition.Y);

			// Step along the axis with the larger gap, ties going to X: from (1, 1) toward (3, 5)
			// xDiff is 2 and yDiff 4, so the move is (0, 1).
			if (Math.Abs(xDiff) >= Math.Abs(yDiff))
			{
				if (xDiff > 0)
				{
					nextMove = new Vector2(1, 0);
				}
				else if (xDiff < 0)
				{
					nextMove = new Vector2(-1, 0);
				}
				else
				{
					nextMove = Vector2.Zero;
				}
			}
			else
			{
				if (yDiff > 0)
				{
					nextMove = new Vector2(0, 1);
				}
				else if (yDiff < 0)
				{
					nextMove = new Vector2(0, -1);
				}
				else
				{
					nextMove = Vector2.Zero;
				}
			}

			nextMove = getValidOffset(nextMove);

			//remove previous storage space for enemy
			board.getNode(boardPosition).removeEnemy();
			//add new storage space for enemy
			board.getNode(boardPosition + nextMove).addEnemy();
			return board.getNode(boardPosition + nextMove);
		}

		private Vector2 getValidOffset(Vector2 offset)
		{
			Vector2 validOffset = offset;
			// A zero offset tests the searcher's own node; if that holds a marker, getNextOffset
			// turns the zero into UnitY.
			if (board.getNode(boardPosition + validOffset).hasEnemy())
			{
				validOffset = getNextOffset(validOffset);
			}
			if (board.getNode(boardPosition + validOffset).isEnemyNode())
			{
				validOffset = getNextOffset(validOffset);
			}
			// An illegal result is flipped to the opposite direction, and if that is illegal too
			// it is rotated once more with no further check.
			if (board.isLegalPosition(boardPosition + validOffset))
			{
				return validOffset;
			}
			validOffset = getOppositeOffset(validOffset);
			if (board.isLegalPosition(boardPosition + validOffset))
			{
				return validOffset;
			}
			else
			{
				return getNextOffset(validOffset);
			}
		}

		private Vector2 getNextOffset(Vector2 vector)
		{
			// Cycle UnitY, UnitX, -UnitY, -UnitX, back to UnitY; any other vector, zero included,
			// gives UnitY.
			if (vector == Vector2.UnitY)
			{
				return Vector2.UnitX;
			}
			else if (vector == Vector2.UnitX)
			{
				return -Vector2.UnitY;
			}
			else if (vector == -Vector2.UnitY)
			{
				return -Vector2.UnitX;
			}
			else
			{
				return Vector2.UnitY;
			}
		}

		private Vector2 getOppositeOffset(Vector2 vector)
		{
			if (vector == Vector2.UnitY)
			{
				return -Vector2.UnitY;
			}
			else if (vector == Vector2.UnitX)
			{
				return -Vector2.UnitX;
			}
			else if (vector == -Vector2.UnitY)
			{
				return Vector2.UnitY;
			}
			else
			{
				return Vector2.UnitX;
			}
		}


		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, Matrix screenMatrix)
		{
			if (enabled)
			{
				foreach (EnergyParticle particle in energyParticles)
				{
					if (!particle.obtained)
					{
						// Unobtained particles here all take the searcher's own color.
						spriteBatch.Draw(energyParticleTexture,
							screenPosition + 2f * particle.radius * scale * particle.position,
							null, color, 0, particleOrigin, particle.scale, SpriteEffects.None, 0.05f);
					}
					else
					{
						spriteBatch.Draw(energyParticleTexture, particle.position,
						  null, particle.color, 0, particleOrigin, 2.0f, SpriteEffects.None, 0.05f);
					}
				}
				float glitchParameter;
				if (trapped)
				{
					glitchParameter = trappedTimeLeft / GlobalSettings.stickyDuration;
				}
				else
				{
					glitchParameter = 0;
				}
				if (walkAnimation != null)
				{
					if (!trapped)
					{
						glitchEffect.Draw(spriteBatch, walkAnimation.currentTexture, screenPosition, walkAnimation.Origin, glitchParameter,
									orientationAngle, scale, SpriteEffects.None, glitchColor, gameTime, screenMatrix, walkAnimation.SourceRect);
					}
					else
					{
						glitchEffect.Draw(spriteBatch, texture, screenPosition, origin, glitchParameter,
										orientationAngle, scale, SpriteEffects.None, glitchColor, gameTime, screenMatrix);
					}
				}
				else
				{
					glitchEffect.Draw(spriteBatch, texture, screenPosition, origin, glitchParameter,
									orientationAngle, scale, SpriteEffects.None, glitchColor, gameTime, screenMatrix);
				}	
			

				energyBumper.Draw(gameTime, spriteBatch);
			}
			base.Draw(gameTime, spriteBatch, screenMatrix);
		}
	}
}
