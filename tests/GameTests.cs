/*
 * Plays the shared game through its modes: splash, start screen, menu, level select, the warp,
 * clearing zones, the trial limit, losing balls, high scores, pause and the four-button reset.
 * Keys go through Frame, which runs all of Game.Update, and pad input through Pad, which runs one
 * mode's update; an empty Frame() between key presses releases them. The Game, Game.appSettings
 * and Guide.IsTrialMode all outlive a test, so each test first sets the mode and settings it
 * depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Bounce.Tests.GameFixture;

namespace Bounce.Tests
{
    [Collection("game")]
    public class GameTests
    {
        readonly GameFixture game;

        public GameTests(GameFixture game)
        {
            this.game = game;
        }

        Paddle Paddle => game.Get<Paddle>("paddle");
        Ball Ball => game.Get<List<Ball>>("balls")[0];
        Levels Levels => game.Get<Levels>("levels");
        string Message => game.Get<string>("screenMessage");
        int CurrentLevel => game.Get<int>("currentLevel");

        [Fact]
        public void StartLoadsContentAndFadesTheSplashIntoTheTitle()
        {
            // FirstMode was read when the fixture started, so Splash is checked whichever test
            // runs first.
            Assert.Equal("Splash", game.FirstMode);
            Assert.Equal(5, game.Get<List<Song>>("songs").Count);

            // With the music stopped and the splash timer reset, the logo's alpha is tracked each
            // frame until Splash ends; it must reach 255 before the mode turns to Start with the
            // first song active.
            game.Get<Music>("music").Stop();
            game.SetMode("Splash");
            game.Set("elapsed", 0f);
            int brightest = 0;
            Assert.True(game.FramesUntil(() =>
            {
                brightest = Math.Max(brightest, game.Get<int>("logoAlpha"));
                return game.Mode != "Splash";
            }));
            Assert.Equal(255, brightest);
            Assert.Equal("Start", game.Mode);
            Assert.Same(game.Get<List<Song>>("songs")[0], MediaPlayer.Queue.ActiveSong);
        }

        [Fact]
        public void StartScreenOpensTheMenuAsGuest()
        {
            game.SetMode("Start");
            // The empty frame before S makes the key go from released to held.
            game.Frame();
            game.Frame(Keys.S);
            Assert.Equal("Menu", game.Mode);
            // With no profile signed in, the player is named Guest.
            Assert.Equal("Guest", Paddle.playername);

            game.SetMode("Start");
            game.Pad("UpdateStart", Press(Buttons.Start));
            Assert.Equal("Menu", game.Mode);
        }

        [Fact]
        public void MenuMovesTheUnderlineAndOpensEachItem()
        {
            game.OpenMenu();
            // Five Right presses, each one released, stop at item 3 rather than going further,
            // with the underline at x 910.
            for (int i = 0; i < 5; i++)
            {
                game.Frame(Keys.Right);
                game.Frame();
            }
            Assert.Equal(3, game.Get<int>("menuSelected"));
            Assert.Equal(910, game.Get<Vector2>("underlinePos").X);
            // The D-pad and a half-way stick to the left each move one item, from 3 to 2 to 1,
            // with the underline at x 473.
            game.Pad("UpdateMenu", Press(Buttons.DPadLeft));
            game.Pad("UpdateMenu", Stick(-0.5f, 0));
            Assert.Equal(1, game.Get<int>("menuSelected"));
            Assert.Equal(473, game.Get<Vector2>("underlinePos").X);

            // Item 1 is help, opened by Enter and closed by Escape; item 2 is the credits, opened
            // by A and closed by B.
            game.Frame(Keys.Enter);
            Assert.True(game.Get<bool>("menuHelp"));
            game.Frame(Keys.Escape);
            Assert.False(game.Get<bool>("menuHelp"));

            game.Pad("UpdateMenu", Stick(0.5f, 0));
            game.Pad("UpdateMenu", Press(Buttons.A));
            Assert.True(game.Get<bool>("menuCredits"));
            game.Pad("UpdateMenu", Press(Buttons.B));
            Assert.False(game.Get<bool>("menuCredits"));

            // Right moves to item 3, where Enter sets MonoGame's private _shouldExit; it is
            // cleared so the shared game keeps running.
            game.Frame(Keys.Right);
            game.Frame(Keys.Enter);
            Assert.True(game.Get<bool>("_shouldExit"));
            game.Set("_shouldExit", false);

            game.Pad("UpdateMenu", Press(Buttons.Back));
            Assert.Equal("Start", game.Mode);
        }

        [Fact]
        public void LevelSelectStaysWithinTheZonesReachedAndStartsThere()
        {
            // With highestLevel 0, the level select cannot go past zone 1.
            Game.appSettings.highestLevel = 0;
            game.OpenMenu();
            game.Frame(Keys.Enter);
            game.Frame(Keys.Up);
            Assert.Equal(1, game.Get<int>("selectedLevel"));

            // With highestLevel 3, five Up presses stop at 3; the D-pad and the stick pushed down
            // each step back one, from 3 to 2 to 1, and one more Up picks zone 2.
            Game.appSettings.highestLevel = 3;
            for (int i = 0; i < 5; i++)
            {
                game.Frame();
                game.Frame(Keys.Up);
            }
            Assert.Equal(3, game.Get<int>("selectedLevel"));
            game.Pad("UpdateMenu", Press(Buttons.DPadDown));
            game.Pad("UpdateMenu", Stick(0, -0.5f));
            Assert.Equal(1, game.Get<int>("selectedLevel"));
            game.Frame();
            game.Frame(Keys.Up);
            game.Frame();

            // Enter starts that zone, and the next frame shows its warp.
            game.Frame(Keys.Enter);
            Assert.Equal("Game", game.Mode);
            game.Frame();
            Assert.Equal("Warping to Zone 2", Message);
            Assert.Equal(2, CurrentLevel);
        }

        [Fact]
        public void WarpRaisesTheStarSpeedBuildsTheZoneAndReadiesTheBall()
        {
            game.Frame();
            game.Call("StartNewGame", 1);
            game.Frame();
            Assert.Equal("Warping to Zone 1", Message);
            // Space pressed after the zone is built but before the warp ends does not launch the
            // ball.
            Assert.True(game.FramesUntil(() => !Levels.loading));
            game.Frame(Keys.Space);
            Assert.False(Ball.launched);

            // bgSpeed, sampled on every warp frame, peaks at 15 and is back at 1 when warping
            // ends, with zone 1's row 1 red and the ball alive.
            float fastest = 0;
            Assert.True(game.FramesUntil(() =>
            {
                fastest = Math.Max(fastest, game.Get<float>("bgSpeed"));
                return !game.Get<bool>("warping");
            }));
            Assert.Equal(15, fastest);
            Assert.Equal(1, game.Get<float>("bgSpeed"));
            Assert.Equal(Color.Red, game.Get<Brick[,]>("wall")[1, 0].color);
            Assert.True(Ball.alive);

            game.Frame(Keys.Space);
            Assert.True(Ball.launched);
            float x = Paddle.position.X;
            game.Frame(Keys.Right);
            Assert.True(Paddle.position.X > x);
        }

        [Fact]
        public void ClearingAZoneWarpsInTheNextAndRumbles()
        {
            game.PlayZone(1);
            // Holding S leaves no live brick. The next frame moves to zone 2, starts building it
            // and sets fadeIn on Game.forceFeedback, and zone 2's corner brick is purple once
            // built.
            game.Frame(Keys.S);
            Assert.DoesNotContain(game.Get<Brick[,]>("wall").Cast<Brick>(), b => b.alive);
            game.Frame();
            Assert.Equal(2, CurrentLevel);
            Assert.True(Levels.loading);
            Assert.True((bool)Get(Game.forceFeedback, "fadeIn"));
            Assert.True(game.FramesUntil(() => !Levels.loading));
            Assert.Equal(Color.Purple, game.Get<Brick[,]>("wall")[0, 0].color);
        }

        [Fact]
        public void TrialEndsAfterZoneTwoAndAFullGameAfterZoneFifteen()
        {
            // In trial mode, Start on the menu leaves the mode at Menu.
            Assert.True(Guide.IsTrialMode);
            game.OpenMenu();
            game.Pad("UpdateMenu", Press(Buttons.Start));
            Assert.Equal("Menu", game.Mode);

            game.Set("levels", new Levels());
            game.PlayZone(2);
            // In trial mode, clearing zone 2 ends the game with Congratulations and then reaches
            // the high-score screen.
            game.Frame(Keys.S);
            game.Frame();
            Assert.Equal("GameOver", game.Mode);
            Assert.Equal("Congratulations", Message);
            Assert.True(game.FramesUntil(() => game.Mode == "HighScore"));

            // With trial mode off, clearing zone 2 goes on to zone 3, and clearing zone 15, the
            // last layout, gives Congratulations; the finally block puts trial mode back for later
            // tests.
            Guide.IsTrialMode = false;
            try
            {
                game.Set("levels", new Levels());
                game.PlayZone(2);
                game.Frame(Keys.S);
                game.Frame();
                Assert.Equal("Game", game.Mode);
                Assert.Equal(3, CurrentLevel);

                game.PlayZone(15);
                game.Frame(Keys.S);
                game.Frame();
                Assert.Equal("Congratulations", Message);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void LosingTheLastBallCostsALifeAndWithNoneLeftEndsTheGame()
        {
            game.PlayZone(1);
            // With one life and multiplier 5, a ball dropped at y 730 costs that life within two
            // frames, resets the multiplier to 1 and leaves the ball alive but not launched.
            Paddle.lives = 1;
            Paddle.multi = 5;
            Ball.launched = true;
            Ball.position = new Vector2(640, 730);
            game.Frame();
            game.Frame();
            Assert.Equal(0, Paddle.lives);
            Assert.Equal(1, Paddle.multi);
            Assert.True(Ball.alive && !Ball.launched);

            // Losing it again with no lives left ends the game with Game Over, followed by the
            // high-score screen.
            Ball.launched = true;
            Ball.position = new Vector2(640, 730);
            game.Frame();
            game.Frame();
            Assert.Equal("GameOver", game.Mode);
            Assert.Equal("Game Over", Message);
            Assert.True(game.FramesUntil(() => game.Mode == "HighScore"));
        }

        [Fact]
        public void HighScoresKeepTheTopFiveAndSaveTheHighestZone()
        {
            // Entries read name=score=zone, and SortHighScores produces the scores list the screen
            // uses.
            Game.appSettings.highscores = new List<string> { "e=100=1", "a=500=3", "c=300=2", "d=200=1", "b=400=2" };
            Game.appSettings.highestLevel = 3;
            game.Set("scores", game.Call("SortHighScores"));
            Paddle.playername = "Guest";
            Paddle.score = 250;
            game.Set("currentLevel", 2);
            game.SetMode("HighScore");
            // Guest's 250 at zone 2 lands between 300 and 200 and pushes e=100 out of the five
            // saved, while highestLevel stays 3 because 2 is lower.
            game.Set("scoreProcedure", true);
            game.Frame();
            AppSettings saved = AppSettings.Load();
            Assert.Equal(new[] { "a=500=3", "b=400=2", "c=300=2", "Guest=250=2", "d=200=1" }, saved.highscores);
            Assert.Equal(3, saved.highestLevel);
            game.Frame(Keys.Enter);
            Assert.Equal("Menu", game.Mode);

            // A score of 50 is below every kept score and is not saved, yet reaching zone 5 raises
            // highestLevel to 5.
            Paddle.score = 50;
            game.Set("currentLevel", 5);
            game.SetMode("HighScore");
            game.Frame();
            saved = AppSettings.Load();
            Assert.Equal(5, saved.highestLevel);
            Assert.Equal("d=200=1", saved.highscores.Last());
            game.Pad("UpdateHighScore", Press(Buttons.A));
            Assert.Equal("Menu", game.Mode);
        }

        [Fact]
        public void PauseStopsPlayAndBackLeavesForTheMenu()
        {
            game.PlayZone(1);
            // P pauses both play and the music, and after an empty frame P resumes. On the pad,
            // Start toggles between Game and Pause, and Back in Pause opens the menu.
            Assert.True(game.FramesUntil(() => MediaPlayer.State == MediaState.Playing));
            game.Frame(Keys.P);
            Assert.Equal("Pause", game.Mode);
            Assert.True(game.FramesUntil(() => MediaPlayer.State == MediaState.Paused));
            game.Frame();
            game.Frame(Keys.P);
            Assert.Equal("Game", game.Mode);

            game.Pad("UpdateGame", Press(Buttons.Start));
            Assert.Equal("Pause", game.Mode);
            game.Pad("UpdatePause", Press(Buttons.Start));
            Assert.Equal("Game", game.Mode);
            game.Pad("UpdateGame", Press(Buttons.Start));
            game.Pad("UpdatePause", Press(Buttons.Back));
            Assert.Equal("Menu", game.Mode);
        }

        [Fact]
        public void FourButtonsTogetherResetTheScoresAndZones()
        {
            Game.appSettings.highscores = new List<string> { "a=500=3" };
            Game.appSettings.highestLevel = 4;
            game.Set("scores", game.Call("SortHighScores"));
            game.OpenMenu();
            // Y, X and B without A change nothing. All four together reset the scores on screen
            // and in the saved file, and set highestLevel to 0.
            game.Pad("UpdateMenu", Press(Buttons.Y, Buttons.X, Buttons.B));
            Assert.Single(game.Get<List<ScoreEntry>>("scores"));

            game.Pad("UpdateMenu", Press(Buttons.Y, Buttons.X, Buttons.A, Buttons.B));
            Assert.Equal("Scores Reset", game.Get<string>("debug"));
            Assert.Empty(game.Get<List<ScoreEntry>>("scores"));
            AppSettings saved = AppSettings.Load();
            Assert.Empty(saved.highscores);
            Assert.Equal(0, saved.highestLevel);
        }
    }
}
