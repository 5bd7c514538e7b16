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
            Assert.Equal("Splash", game.FirstMode);
            Assert.Equal(5, game.Get<List<Song>>("songs").Count);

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
    }
}
