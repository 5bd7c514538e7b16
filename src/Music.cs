/*
 * Wraps MediaPlayer around a list of songs chosen by currentTrack. When playback stops, the
 * state-change handler moves to the next track and plays it, unless leftGame is set. UpdateMusic
 * must be called every frame. It applies the volume, or 0 while disabled, and moves volume by 0.02
 * per call. Fade-in rises to 0.3, fade-out falls to 0 and pauses, and a track fade falls to 0,
 * then stops and fades in again. The list needs at least five songs, since the index is clamped to
 * 0 to 4.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;
using System.IO.IsolatedStorage;

namespace Bounce
{
    class Music
    {
        float volume;
        List<Song> songs;
        int currentTrack;

        bool playing;

        /// <summary>
        /// When true, a finished track does not start the next one; Reset sets this and parks the
        /// index at 4.
        /// </summary>
        public bool leftGame = false;

        bool fadeIn = false;
        bool fadeOut = false;

        bool fade = false;

        public bool disable;

        public Music(List<Song> songs)
        {
            this.songs = songs;

            volume = 0f;
            currentTrack = 0;
            playing = false;
            MediaPlayer.IsRepeating = false;
            MediaPlayer.MediaStateChanged += new EventHandler<EventArgs>(MediaPlayer_MediaStateChanged);
        }

        /// <summary>
        /// Only flips the flag; the stored volume and any running fade go on, and UpdateMusic just
        /// outputs 0 while disabled.
        /// </summary>
        public void Toggle()
        {
            if (disable)
                disable = false;
            else if (!disable)
                disable = true;
        }

        void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
        {
            if (MediaPlayer.State == MediaState.Stopped)
            {
                currentTrack++;

                // Trace: when track 4 ends the index becomes 5, which wraps to 1 during play, so
                // track 0 is skipped, or to 0 once the game has been left.
                if (currentTrack == 5)
                {
                    if (leftGame)
                        currentTrack = 0;
                    else
                        currentTrack = 1;
                }

                currentTrack = MathHelper.Clamp(currentTrack, 0, 4);

                Debug.WriteLine("Track finished, skip to " + currentTrack);

                if (!leftGame)
                {
                    Play();
                }
            }
        }

        public void Reset()
        {
            MediaPlayer.Stop();
            playing = false;
            leftGame = true;
            currentTrack = 4;
            volume = 0.0f;
        }

        /// <summary>
        /// Resumes a paused song if the playing flag is still set, otherwise starts currentTrack
        /// from the beginning; volume ramps up from its current value.
        /// </summary>
        public void FadeIn()
        {
            if (playing)
            {
                Resume();
            }
            else
            {
                Play();
            }
            fadeOut = false;
            fadeIn = true;
        }

        public void FadeOut()
        {
            fadeIn = false;
            fadeOut = true;
        }

        public void SetTrack(int i)
        {
            currentTrack = i;
            Debug.WriteLine("Track set to " + i);
        }

        public void Play()
        {
            // currentTrack must be a valid index into songs.
            MediaPlayer.Play(songs[currentTrack]);
            playing = true;

            Debug.WriteLine("Music started.");
        }

        public void Stop()
        {
            MediaPlayer.Stop();
            playing = false;

            Debug.WriteLine("Music stopped.");
        }

        public void Pause()
        {
            MediaPlayer.Pause();
        }

        public void Resume()
        {
            MediaPlayer.Resume();
        }

        public void FadeTracks()
        {
            fadeIn = false;
            fade = true;
        }

        public void UpdateMusic(GameTime gameTime)
        {
            if (disable)
                MediaPlayer.Volume = 0f;
            else
                MediaPlayer.Volume = volume;

            if (fade)
            {
                if (volume > 0)
                {
                    volume -= 0.02f;
                }
                // From 0.3 this takes about 15 calls; since the handler reacts to any Stopped
                // state, the Stop here can also advance currentTrack.
                if (volume <= 0)
                {
                    Stop();
                    FadeIn();
                    fade = false;
                }
            }
            // Runs in the same call that ended a track fade, so the volume is already 0.02 when
            // that call returns.
            if (fadeIn)
                {
                    volume += 0.02f;
                    if (volume >= 0.3f)
                    {
                        volume = 0.3f;
                        fadeIn = false;
                    }
                }
                if (fadeOut)
                {
                    volume -= 0.02f;
                    if (volume <= 0f)
                    {
                        volume = 0f;
                        fadeOut = false;

                        // Pause leaves the playing flag set, so a later FadeIn resumes this song
                        // rather than restarting it.
                        Pause();
                    }
                }
            }
        }
    }
