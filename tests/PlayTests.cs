/*
 * Tests ball, paddle and capsule rules on objects driven outside the game loop, on walls of one to
 * three bricks. It uses the sound effects, capsule texture and font that the shared game has
 * loaded. xUnit makes a new PlayTests for each test, so the paddle and the ten capsules start
 * fresh each time. Helpers place a launched ball at speed 10 with a chosen heading and read its
 * private direction back by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Bounce.Tests.GameFixture;

namespace Bounce.Tests
{
    /// <summary>Ball, paddle and capsule rules, with the sounds and sprites that the game loaded.</summary>
    [Collection("game")]
    public class PlayTests
    {
        readonly GameFixture game;
        readonly Paddle paddle = new Paddle(null, null, null);
        readonly List<Power> powers = new List<Power>();

        public PlayTests(GameFixture game)
        {
            this.game = game;
            for (int i = 0; i < 10; i++) powers.Add(new Power(game.Get<Texture2D>("power"), game.Get<SpriteFont>("smallFont")));
        }

        Ball NewBall(float x, float y, Vector2 direction)
        {
            var ball = new Ball(null, game.Get<List<SoundEffect>>("soundEffects"), 1);
            ball.alive = true;
            ball.launched = true;
            ball.speed = 10;
            ball.position = new Vector2(x, y);
            Set(ball, "previousPosition", ball.position);
            Set(ball, "direction", direction);
            return ball;
        }

        static Vector2 Direction(Ball ball) => (Vector2)Get(ball, "direction");

        static Brick[,] OneBrick(Color color, Brick.PowerUps powerUp = Brick.PowerUps.None)
        {
            var wall = new Brick[1, 1];
            // The brick spans x 400 to 450 and y 140 to 160, so its centre is (425, 150).
            wall[0, 0] = new Brick(null, null, new Rectangle(400, 140, 50, 20));
            wall[0, 0].Build(color, powerUp);
            return wall;
        }

        /// <summary>Sends a ball straight up into the brick; true when it bounced back down.</summary>
        bool Hit(Brick[,] wall, bool powerBall = false)
        {
            // From (425, 175), heading up at speed 10, the brick's bottom edge at y 160 lies
            // within three steps. A heading with positive Y afterwards means the ball bounced back
            // down.
            Ball ball = NewBall(425, 175, new Vector2(0, -1));
            ball.powerBall = powerBall;
            List<Ball> balls = new List<Ball> { ball };
            for (int i = 0; i < 3; i++) ball.Update(wall, paddle, powers, balls);
            return Direction(ball).Y > 0;
        }

        [Fact]
        public void LaunchHeadsUpward()
        {
            // For third constructor arguments from 0 to 49, the launch angle stays between about
            // -160 and -20 degrees; since y grows downward on screen, these point upward.
            for (int seed = 0; seed < 50; seed++)
            {
                var ball = new Ball(null, null, seed);
                ball.LaunchRandom();
                float angle = MathHelper.ToDegrees(ball.V2ToAngle(Direction(ball)));
                Assert.InRange(angle, -160.5f, -19.5f);
                Assert.True(ball.launched);
            }
        }

        [Fact]
        public void WallsAndCeilingReflectTheBall()
        {
            var balls = new List<Ball>();
            // Balls at x 144, x 1136 and y 119, each moving outward, have that component of their
            // heading flipped and stay alive.
            Ball left = NewBall(144, 300, new Vector2(-1, 0));
            left.CheckWalls(paddle, balls);
            Ball right = NewBall(1136, 300, new Vector2(1, 0));
            right.CheckWalls(paddle, balls);
            Ball top = NewBall(500, 119, new Vector2(0, -1));
            top.CheckWalls(paddle, balls);
            Assert.Equal(1, Direction(left).X);
            Assert.Equal(-1, Direction(right).X);
            Assert.Equal(1, Direction(top).Y);
            Assert.True(left.alive && right.alive && top.alive);
        }

        [Fact]
        public void WhereTheBallMeetsThePaddleSetsTheAngle()
        {
            // With the paddle where a new one starts, x 640 gives -97 degrees, x 715 gives -20 and
            // x 565 gives -160, checked to two decimal places.
            foreach (var (x, angle) in new[] { (640f, -97f), (715f, -20f), (565f, -160f) })
            {
                Ball ball = NewBall(x, 622, new Vector2(0, 1));
                ball.CheckPaddle(paddle);
                Assert.Equal(angle, MathHelper.ToDegrees(ball.V2ToAngle(Direction(ball))), 2);
            }
        }

        [Fact]
        public void EachColourScoresItsPointsTimesTheMultiplierAndRaisesIt()
        {
            var points = new Dictionary<Color, int>
            {
                { Color.Red, 5 }, { Color.Green, 10 }, { Color.Blue, 15 }, { Color.Yellow, 20 },
                { Color.Purple, 25 }, { Color.Orange, 30 }
            };
            // Each colour scores at the multiplier from before the hit, for example orange gives 3
            // × 30 = 90, and afterwards the multiplier is 4.
            foreach (var colour in points)
            {
                paddle.score = 0;
                paddle.multi = 3;
                Brick[,] wall = OneBrick(colour.Key);
                Assert.True(Hit(wall));
                Assert.False(wall[0, 0].alive);
                Assert.Equal(3 * colour.Value, paddle.score);
                Assert.Equal(4, paddle.multi);
            }
        }

        [Fact]
        public void GoldBreaksOnTheSecondHitAndGrayNever()
        {
            // Gold survives the first hit, scoring nothing, and breaks on the second, leaving the
            // score at 100 from a multiplier that started at 2. Three gray hits each bounce the
            // ball but change neither the score nor the multiplier of 3.
            paddle.score = 0;
            paddle.multi = 2;
            Brick[,] gold = OneBrick(Color.Gold);
            Hit(gold);
            Assert.True(gold[0, 0].alive);
            Assert.Equal(0, paddle.score);
            Hit(gold);
            Assert.False(gold[0, 0].alive);
            Assert.Equal(100, paddle.score);

            Brick[,] gray = OneBrick(Color.Gray);
            for (int i = 0; i < 3; i++) Assert.True(Hit(gray));
            Assert.True(gray[0, 0].alive);
            Assert.Equal(100, paddle.score);
            Assert.Equal(3, paddle.multi);
        }

        [Fact]
        public void PowerBallPassesThroughAllButGray()
        {
            // A power ball breaks red without turning back, but it still bounces off gray.
            Brick[,] red = OneBrick(Color.Red);
            Assert.False(Hit(red, true));
            Assert.False(red[0, 0].alive);
            Assert.True(Hit(OneBrick(Color.Gray), true));
        }

        [Fact]
        public void BrokenBrickDropsItsCapsule()
        {
            var capsules = new Dictionary<Brick.PowerUps, (string, Color)>
            {
                { Brick.PowerUps.LargePaddle, ("L", Color.Green) }, { Brick.PowerUps.NormalPaddle, ("N", Color.Yellow) },
                { Brick.PowerUps.SmallPaddle, ("S", Color.Red) }, { Brick.PowerUps.Split, ("M", Color.Blue) },
                { Brick.PowerUps.PowerBall, ("P", Color.Orange) }, { Brick.PowerUps.ExtraBall, ("+", Color.White) },
                { Brick.PowerUps.RegenWall, ("R", Color.Purple) }
            };
            foreach (var capsule in capsules)
            {
                // All capsules are cleared first, so exactly one is alive after the hit. It shows
                // the power-up's letter and colour and starts at the brick's centre.
                powers.ForEach(p => p.alive = false);
                Hit(OneBrick(Color.Blue, capsule.Key));
                Power dropped = Assert.Single(powers, p => p.alive);
                Assert.Equal(capsule.Value, (dropped.letter, dropped.color));
                Assert.Equal(new Vector2(425, 150), dropped.position);
            }
        }

        [Fact]
        public void OnlyTheLastBallLostCostsALife()
        {
            // With two balls in play, losing the first leaves lives at 4 and the multiplier at 6.
            // Losing the second as well drops lives to 3 and resets the multiplier to 1.
            paddle.multi = 6;
            Ball first = NewBall(500, 716, new Vector2(0, 1));
            Ball second = NewBall(600, 300, new Vector2(0, 1));
            var balls = new List<Ball> { first, second };
            first.CheckWalls(paddle, balls);
            Assert.False(first.alive);
            Assert.Equal((4, 6), (paddle.lives, paddle.multi));

            second.position.Y = 716;
            second.CheckWalls(paddle, balls);
            Assert.Equal((3, 1), (paddle.lives, paddle.multi));
        }

        [Fact]
        public void ArrowKeysSteerThePaddleBetweenTheWalls()
        {
            var balls = new List<Ball>();
            // Sixty frames of Right pin the paddle at 1140 − 75 = 1065, and two Left frames move
            // it back in.
            for (int i = 0; i < 60; i++) paddle.Update(new KeyboardState(Keys.Right), default, balls);
            Assert.Equal(1140 - 75, paddle.position.X);

            paddle.Update(new KeyboardState(Keys.Left), default, balls);
            paddle.Update(new KeyboardState(Keys.Left), default, balls);
            Assert.True(paddle.position.X < 1140 - 75);

            // After one frame with no key, the paddle holds still, so its position is read only
            // from then on.
            paddle.Update(new KeyboardState(), default, balls);
            float stopped = paddle.position.X;
            paddle.Update(new KeyboardState(), default, balls);
            Assert.Equal(stopped, paddle.position.X);

            // The stick at full left pins the paddle at 140 + 75 = 215.
            for (int i = 0; i < 60; i++) paddle.Update(new KeyboardState(), Stick(-1, 0), balls);
            Assert.Equal(140 + 75, paddle.position.X);
        }

        Power Catch(string letter, List<Ball> balls, Brick[,] wall = null)
        {
            // Spawning at the paddle's own position makes the capsule caught on its first update,
            // which the assert confirms.
            Power power = powers[0];
            power.Spawn(paddle.position, Color.White, letter);
            power.Update(paddle, balls, wall);
            Assert.False(power.alive);
            return power;
        }

        [Fact]
        public void CaughtCapsulesSetTheWidthAndMultiplier()
        {
            // L sets width 200 and halves the multiplier from 20 to 10, S sets 100 and doubles it
            // to 20, and N sets 150 with 10; a second N leaves 150 and 10.
            paddle.multi = 20;
            Catch("L", null);
            Assert.Equal((200, 10), (paddle.width, paddle.multi));
            Catch("S", null);
            Assert.Equal((100, 20), (paddle.width, paddle.multi));
            Catch("N", null);
            Assert.Equal((150, 10), (paddle.width, paddle.multi));
            Catch("N", null);
            Assert.Equal((150, 10), (paddle.width, paddle.multi));
        }

        [Fact]
        public void SplitOnlyFromOneLaunchedBallAndPowerBallsForAllAlive()
        {
            List<Ball> balls = Enumerable.Range(0, 4).Select(i => new Ball(null, null, i)).ToList();
            // A ball that is ready but not launched does not split. Once it is launched, the split
            // brings all four balls to life, launched.
            balls[0].ReadyForLaunch();
            Catch("M", balls);
            Assert.Single(balls, b => b.alive);

            balls[0].LaunchRandom();
            Catch("M", balls);
            Assert.All(balls, b => Assert.True(b.alive && b.launched));

            // P makes each of the three live balls a power ball, and with three launched, M adds
            // no ball.
            balls[3].alive = false;
            Catch("P", balls);
            Assert.Equal(3, balls.Count(b => b.powerBall));
            Catch("M", balls);
            Assert.Equal(3, balls.Count(b => b.alive));

            // No split heading runs flat between the side walls.
            for (int seed = 0; seed < 2000; seed++)
            {
                var ball = new Ball(null, null, seed);
                ball.Split(Vector2.Zero, 10);
                Assert.True(Math.Abs(Direction(ball).Y) > 0.01f, "seed " + seed);
            }
        }

        [Fact]
        public void ExtraLivesStopAtTen()
        {
            // Two extra lives taken from 9 stop at 10 once the paddle updates.
            paddle.lives = 9;
            Catch("+", null);
            Catch("+", null);
            paddle.Update(new KeyboardState(), default, null);
            Assert.Equal(10, paddle.lives);
        }

        [Fact]
        public void RegenBringsBackOnlyTheZonesBrokenBricks()
        {
            // A green brick that was built and then broken comes back, a white cell that was never
            // built stays dead, and a live red brick stays alive.
            var wall = new Brick[1, 3];
            for (int i = 0; i < 3; i++) wall[0, i] = new Brick(null, null, new Rectangle(140 + 50 * i, 140, 50, 20));
            wall[0, 0].Build(Color.Green, Brick.PowerUps.None);
            wall[0, 0].alive = false;
            wall[0, 1].color = Color.White;
            wall[0, 2].Build(Color.Red, Brick.PowerUps.None);
            Catch("R", null, wall);
            Assert.Equal(new[] { true, false, true }, wall.Cast<Brick>().Select(b => b.alive));
        }
    }
}
