/*
 * Represents a falling power-up token dropped by a broken brick. A Power stays inactive until
 * Spawn places it with a color and letter. Update then moves it down each frame and, when it
 * touches the paddle, applies the effect chosen by the letter and deactivates it. Effects work
 * directly on the shared paddle, ball list and brick wall.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace Bounce {
    class Power {
        public Vector2 position;
        public Color color;
        public string letter;
        public bool alive;
        SpriteFont font;
        Texture2D sprite;

        public Power(Texture2D sprite, SpriteFont font) {
            this.sprite = sprite;
            this.font = font;
            alive = false;
            
        }

        /// <summary>
        /// Reuses this instance; Ball picks the first inactive Power for each drop.
        /// </summary>
        public void Spawn(Vector2 position, Color color, string letter) {
            alive = true;
            this.color = color;
            this.position = position;
            this.letter = letter;
        }

        /// <summary>
        /// Sized by the sprite and centered on position; this is the catch area tested against the
        /// paddle.
        /// </summary>
        public Rectangle Bounds() {
            return new Rectangle((int)position.X - sprite.Width / 2,
                                 (int)position.Y - sprite.Height / 2,
                                 sprite.Width,
                                 sprite.Height);
        }

        public void Update(Paddle paddle, List<Ball> balls, Brick[,] wall) {
            if (alive) {
                // Falls 2 pixels per frame and disappears past the bottom edge at 720.
                position.Y += 2;
                if (position.Y > 720)
                    alive = false;

                if (Bounds().Intersects(paddle.Bounds())) {
                    switch(letter) {
                        // Width changes go through SetWidth, which also adjusts the multiplier.
                        case "L":
                            paddle.SetWidth(200);
                            break;
                        case "N":
                            paddle.SetWidth(150);
                            break;
                        case "S":
                            paddle.SetWidth(100);
                            break;
                        case "M":
                            int aliveBallCount = 0;
                            Ball launchBall = null;
                            foreach (Ball b in balls)
                                if (b.alive) {
                                    aliveBallCount++;
                                    launchBall = b;
                                }
                            // Splitting needs exactly one ball in play, already launched; each
                            // dead ball then starts from it in its own random direction.
                            if (aliveBallCount == 1) {
                                if (launchBall.launched) {
                                    foreach (Ball b in balls)
                                        if (!b.alive)
                                            b.Split(launchBall.position, launchBall.speed);
                                    Console.WriteLine("ALL BALLS SPLIT!");
                                }
                            }
                            break;
                        case "P":
                            // Only balls in play become power balls; Split and LaunchRandom clear
                            // the flag later.
                            foreach (Ball b in balls)
                                if (b.alive)
                                    b.powerBall = true;
                            break;
                        case "+":
                            paddle.lives++;
                            break;
                        // Revives every dead brick on the wall that is not white, so destroyed
                        // bricks return.
                        case "R":
                            foreach (Brick b in wall)
                                if (b.color != Color.White) {
                                    if (!b.alive) {
                                        b.alive = true;
                                    }
                                }
                            break;
                    }
                    // Any caught token is used up, including one whose letter matches no case.
                    alive = false;
                }
            }
        }
        public void Draw(SpriteBatch spriteBatch) {
            if (alive) {
                Rectangle rect = Bounds();
                // Draws the token 28 by 20 from the catch area's corner, with the letter centered
                // across and lifted 9 pixels above center.
                spriteBatch.Draw(sprite, new Rectangle(rect.X, rect.Y, 28, 20), color);
                spriteBatch.DrawString(font, letter, new Vector2(Bounds().Center.X - (int)(font.MeasureString(letter).X / 2), Bounds().Center.Y - 9), Color.Black);
            }
        }
    }
}
