/*
 * Drives the shared game's Music object and a fresh ForceFeedback through their public calls,
 * reading private fields by reflection with the fixture's Get. Music is stepped with UpdateMusic
 * and the fixture's Time inside bounded loops. MediaPlayer state carries over between tests in the
 * collection, so each music test first sets a track, resets, or starts a zone.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Bounce.Tests.GameFixture;

namespace Bounce.Tests
{
    /// <summary>The game's music and the pad's rumble.</summary>
    [Collection("game")]
    public class SoundTests
    {
        readonly GameFixture game;
        readonly Music music;
        readonly List<Song> songs;

        public SoundTests(GameFixture game)
        {
            this.game = game;
            music = game.Get<Music>("music");
            songs = game.Get<List<Song>>("songs");
        }

        /// <summary>
        /// Runs UpdateMusic at most 100 times until done holds, then checks once more, so a
        /// condition that is never met returns false instead of hanging.
        /// </summary>
        bool MusicUntil(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) music.UpdateMusic(Time);
            return done();
        }

        [Fact]
        public void TracksFollowEachOtherAsEachEnds()
        {
            music.leftGame = false;
            music.SetTrack(3);
            music.Play();
            // Stopping the player ends the current song; from track 3 Music is expected to move to
            // songs[4], then wrap to songs[1] rather than songs[0].
            MediaPlayer.Stop();
            Assert.Same(songs[4], MediaPlayer.Queue.ActiveSong);
            MediaPlayer.Stop();
            Assert.Same(songs[1], MediaPlayer.Queue.ActiveSong);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);

            // Polls every 50 ms for up to ten seconds until songs[1] ends on its own and the next
            // song starts.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (MediaPlayer.Queue.ActiveSong == songs[1] && DateTime.Now < end) System.Threading.Thread.Sleep(50);
            Assert.Same(songs[2], MediaPlayer.Queue.ActiveSong);

            // With leftGame set, stopping track 4 leaves currentTrack at 0 and the player stopped
            // instead of advancing.
            music.leftGame = true;
            music.SetTrack(4);
            music.Play();
            MediaPlayer.Stop();
            Assert.Equal(0, (int)Get(music, "currentTrack"));
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
        }

        [Fact]
        public void FadesRaiseAndLowerTheVolumeAndANewGameFadesInItsFirstTrack()
        {
            music.Reset();
            music.FadeIn();
            // The private fadeIn flag clears once the fade-in completes, leaving the volume near
            // 0.3.
            Assert.True(MusicUntil(() => !(bool)Get(music, "fadeIn")));
            Assert.Equal(0.3f, MediaPlayer.Volume, 0.01f);
            music.FadeOut();
            Assert.True(MusicUntil(() => MediaPlayer.State == MediaState.Paused));
            Assert.Equal(0f, MediaPlayer.Volume, 0.01f);

            game.Call("StartNewGame", 1);
            Assert.True(MusicUntil(() => MediaPlayer.State == MediaState.Playing));
            Assert.Same(songs[1], MediaPlayer.Queue.ActiveSong);

            // A game started while the menu track is still fading in switches tracks too.
            music.Reset();
            music.SetTrack(0);
            music.FadeIn();
            // Two updates start the fade without finishing it, so the new game begins mid fade-in.
            music.UpdateMusic(Time);
            music.UpdateMusic(Time);
            game.Call("StartNewGame", 1);
            Assert.True(MusicUntil(() => !(bool)Get(music, "fade")));
            Assert.Same(songs[1], MediaPlayer.Queue.ActiveSong);
        }

        [Fact]
        public void YTogglesTheMusic()
        {
            game.PlayZone(1);
            Assert.True(MusicUntil(() => MediaPlayer.Volume > 0));
            // The volume change only takes effect on the next UpdateMusic call.
            game.Pad("UpdateGame", Press(Buttons.Y));
            Assert.Equal("Music Toggled", game.Get<string>("screenMessage"));
            music.UpdateMusic(Time);
            Assert.Equal(0f, MediaPlayer.Volume, 0.01f);
            game.Pad("UpdateGame", Press(Buttons.Y));
            music.UpdateMusic(Time);
            Assert.True(MediaPlayer.Volume > 0);
        }

        [Fact]
        public void RumbleRisesToItsStrengthAndFadesAway()
        {
            var rumble = new ForceFeedback();
            rumble.Buzz(200, 0.5f);
            float strongest = 0;
            for (int i = 0; i < 100; i++)
            {
                rumble.Update(Time);
                // The peak must reach exactly 0.5 and then fall back to 0 with fadeOut cleared,
                // all within 100 updates.
                strongest = Math.Max(strongest, (float)Get(rumble, "strength"));
            }
            Assert.Equal(0.5f, strongest);
            Assert.Equal(0f, (float)Get(rumble, "strength"));
            Assert.False((bool)Get(rumble, "fadeOut"));
        }
    }
}
