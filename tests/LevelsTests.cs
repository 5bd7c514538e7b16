/*
 * Builds zones with Levels alone, on a bare 15 by 20 wall and with no Game. The tests check that
 * one Update places one row, that bricks match each layout, that a zone's power-ups repeat, and
 * that the 15 zones together use every colour and power-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace Bounce.Tests
{
    public class LevelsTests
    {
        /// <summary>The 15 by 20 wall as Game.Initialize lays it out.</summary>
        static Brick[,] NewWall()
        {
            var wall = new Brick[15, 20];
            for (int i = 0; i < 20; i++)
                for (int j = 0; j < 15; j++)
                    wall[j, i] = new Brick(null, null, new Rectangle(140 + (i * 50), 140 + (j * 20), 50, 20));
            return wall;
        }

        static Brick[,] Build(int zone)
        {
            var levels = new Levels();
            Brick[,] wall = NewWall();
            levels.BuildLevel(zone);
            // Exactly 15 updates are needed: loading holds before each one and is off after the
            // last, so each update places one row.
            for (int row = 0; row < 15; row++)
            {
                Assert.True(levels.loading);
                levels.Update(wall);
            }
            Assert.False(levels.loading);
            return wall;
        }

        static IEnumerable<Brick> Row(Brick[,] wall, int row) => Enumerable.Range(0, 20).Select(column => wall[row, column]);

        [Fact]
        public void ZonesAreBuiltRowByRowAsLaidOut()
        {
            var levels = new Levels();
            Brick[,] wall = NewWall();
            levels.BuildLevel(1);
            // A new brick starts dead, and two updates place rows 0 and 1 but not row 2.
            Assert.False(wall[1, 0].alive);
            levels.Update(wall);
            levels.Update(wall);
            Assert.True(levels.loading);
            Assert.Equal(Color.Red, wall[1, 0].color);
            Assert.False(wall[2, 0].alive);

            Brick[,] first = Build(1);
            Assert.All(Row(first, 0), b => Assert.True(!b.alive && b.color == Color.White));
            Assert.All(Row(first, 1), b => Assert.True(b.alive && b.color == Color.Red));
            Assert.All(Row(first, 4), b => Assert.True(b.alive && b.color == Color.Yellow));
            Assert.All(Enumerable.Range(5, 10).SelectMany(row => Row(first, row)), b => Assert.True(!b.alive && b.color == Color.White));

            // Zone 10's top row is gray: alive, unbreakable and never given a power-up, and its
            // row 2 starts gray, red, white. Zone 4's gold top row has hitLeft set.
            Brick[,] tenth = Build(10);
            Assert.All(Row(tenth, 0), b => Assert.True(b.alive && b.unbreakable && b.powerUp == Brick.PowerUps.None));
            Assert.Equal(new[] { Color.Gray, Color.Red, Color.White }, new[] { tenth[2, 0], tenth[2, 1], tenth[2, 2] }.Select(b => b.color));
            Assert.All(Row(Build(4), 0), b => Assert.True(b.alive && b.hitLeft));
            // Building zone 10 a second time gives the same power-ups, because the draw is seeded
            // by the zone.
            Assert.Equal(tenth.Cast<Brick>().Select(b => b.powerUp), Build(10).Cast<Brick>().Select(b => b.powerUp));
        }

        [Fact]
        public void EveryZoneCanBeClearedAndAllColoursAndCapsulesAppear()
        {
            var colours = new HashSet<Color>();
            var powerUps = new HashSet<Brick.PowerUps>();
            int zones = new Levels().numberOfLevels;
            Assert.Equal(15, zones);
            for (int zone = 1; zone <= zones; zone++)
            {
                Brick[,] wall = Build(zone);
                // Each zone needs a live brick that is not gray, so that it can be cleared.
                Assert.Contains(wall.Cast<Brick>(), b => b.alive && b.color != Color.Gray);
                foreach (Brick b in wall.Cast<Brick>().Where(b => b.alive))
                {
                    colours.Add(b.color);
                    powerUps.Add(b.powerUp);
                }
            }
            // Eight colours appear, and every PowerUps value, None included, is found on some live
            // brick.
            Assert.Equal(8, colours.Count);
            Assert.Equal(Enum.GetValues<Brick.PowerUps>(), powerUps.OrderBy(p => p));
        }
    }
}
