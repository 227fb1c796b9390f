/*
 * Checks that packed game content loads and plays through MonoGame's content pipeline: the puzzle
 * level table must deserialize into Level objects with the expected counts and field values, and a
 * transition video must play to its end and stop. Each test builds its own ContentManager, so
 * nothing loaded by one test is cached for the other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using QuabeTo;
using Xunit;

namespace CircuitGame.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// A new service container and the "Content" root each time give every caller a separate
        /// manager; asset names below are relative to that root.
        /// </summary>
        private static ContentManager NewContent()
        {
            return new ContentManager(new GameServiceContainer(), "Content");
        }

        [Fact]
        public void PuzzleLevelTableLoadsThroughTheContentManager()
        {
            List<Level> levels = NewContent().Load<List<Level>>("levels/pL1");

            Assert.Equal(163, levels.Count);
            // Every one of the 163 levels must hold exactly one energy start tile, not just the
            // first.
            Assert.All(levels, level => Assert.Single(level.engergyStartTiles));
            Level first = levels[0];
            Assert.Equal(new Vector2(8, 5), first.boardDimension);
            Assert.Equal(10, first.puzzleDescription.levelTiles.Count);
            Assert.Equal(new[] { new Vector2(1, 1) }, first.engergyStartTiles);
            // Index 9 is the last of the first level's ten tiles checked on the line above.
            TileData corner = first.puzzleDescription.levelTiles[9];
            Assert.Equal(new Vector2(5, 2), corner.boardPosition);
            Assert.Equal(3, corner.type);
            Assert.Equal(1, corner.initialRotation);
            Assert.Empty(first.puzzleDescription.levelSpiders);
            Assert.Equal(3, first.numLivesTotal);
            Assert.Equal(200, first.goldenEnergy);
            Assert.Equal(150, first.silverEnergy);
            Assert.Equal("Level 1", first.descriptionA[0]);

            SpiderData spider = Assert.Single(levels[2].puzzleDescription.levelSpiders);
            Assert.Equal(new Vector2(2, 0), spider.boardPosition);
            Assert.Equal(SpiderVariantEnum.Basic, spider.variant);
            Assert.Equal(100, spider.speed);
            Assert.Equal(1.0f, spider.scale);
            Assert.Equal("Level 163", levels[162].descriptionA[0]);
        }

        [Fact]
        public void PlaceholderVideoPlaysToItsEnd()
        {
            Video video = NewContent().Load<Video>("video/transitions/POT Sequence");
            VideoPlayer player = new VideoPlayer();
            Stopwatch watch = Stopwatch.StartNew();
            player.Play(video);

            TimeSpan lastPosition = TimeSpan.Zero;
            // The loop ends when playback leaves Playing or after the video's length plus five
            // seconds, so a player that never stops fails the asserts instead of hanging the run.
            while (player.State == MediaState.Playing && watch.Elapsed < video.Duration + TimeSpan.FromSeconds(5))
            {
                // Sampled only while still playing, so it records how far playback got before
                // stopping.
                lastPosition = player.PlayPosition;
                Thread.Sleep(50);
            }

            Assert.Equal(MediaState.Stopped, player.State);
            Assert.True(watch.Elapsed >= video.Duration);
            // Playback must have passed the one-second mark, proving the video advanced rather
            // than stopping at once.
            Assert.True(lastPosition > TimeSpan.FromSeconds(1));
            // Once stopped, the player reports its position back at zero.
            Assert.Equal(TimeSpan.Zero, player.PlayPosition);
        }
    }
}
