/*
 * Models the player's paddle and holds the shared tallies of lives, score and score multiplier
 * that Ball and Power change. Update steers it from the thumbstick or arrow keys, moves it,
 * repairs the multiplier and lives, then keeps it between the side walls. Width changes go through
 * SetWidth, which also shifts the multiplier, and Bounds gives the box balls and powers test
 * against.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace Bounce {
    class Paddle {
        public Vector2 position;
        public float maxspeed;
        public int width;
        Texture2D leftSprite;
        Texture2D midSprite;
        Texture2D rightSprite;
        public int lives;
        public int score;
        public int multi;
        public string playername;
        public float speed;

        public Paddle(Texture2D leftSprite, Texture2D midSprite, Texture2D rightSprite) {
            this.leftSprite = leftSprite;
            this.midSprite = midSprite;
            this.rightSprite = rightSprite;
            playername = "Not Set";
            Reset();
        }

        public void Reset() {
            // On the first Reset, width goes from 0 to 150, so SetWidth drops multi from 0 to -10;
            // Update's floor then lifts it to 1.
            SetWidth(150);
            position = new Vector2(640, 625);
            maxspeed = 25;
            lives = 4;
        }

        public void Update(KeyboardState state, GamePadState padState, List<Ball> balls) {
            // Thumbstick tilt speeds the paddle up by 3 per frame, capped at 20 times the tilt, so
            // releasing the stick makes the cap 0 and stops it. Left or Right held counts as the
            // stick pushed fully that way.
            float tilt = padState.ThumbSticks.Left.X;
            if (state.IsKeyDown(Keys.Left)) tilt = -1;
            if (state.IsKeyDown(Keys.Right)) tilt = 1;
            if (tilt > 0) {
                speed += 3f;
            }
            else if (tilt < 0) {
                speed -= 3f;
            }

            // Pushing against the current motion makes maxspeed the other sign, so speed jumps
            // straight to it: moving right at 20 with the stick held left, speed becomes -20.
            maxspeed = tilt * 20;
            if (speed > 0) {
                if (speed > maxspeed) {
                    speed = maxspeed;
                }
            }
            else if (speed < 0) {
                if (speed < maxspeed) {
                    speed = maxspeed;
                }
            }

            position.X += speed;

            // Keeps the multiplier at least 1 after SetWidth lowers it.
            if (multi <= 0)
                multi = 1;

            // Extra-life pickups cannot push lives above 10.
            lives = MathHelper.Clamp(lives, 0, 10);
            Clamp();
        }

        public void SplitBall(List<Ball> balls) {
            balls[1].Split(balls[0].position, balls[0].speed);
            balls[2].Split(balls[0].position, balls[0].speed);
            balls[3].Split(balls[0].position, balls[0].speed);
        }

        /// <summary>
        /// Keeps the whole paddle between the walls at 140 and 1140 that Ball also uses.
        /// </summary>
        public void Clamp() {
            if (position.X < 140 + width / 2) {
                position.X = 140 + width / 2;
            }
            if (position.X > 1140 - width / 2) {
                position.X = 1140 - width / 2;
            }
        }

        /// <summary>
        /// A wider paddle costs 10 multiplier, a narrower one earns 10, and the same width changes
        /// nothing.
        /// </summary>
        public void SetWidth(int width) {
            if (width > this.width)
                multi -= 10;
            if (width < this.width)
                multi += 10;
            this.width = width;
        }

        public Rectangle Bounds() {
            return new Rectangle((int)position.X - width / 2, (int)position.Y - 5, width, 10);
        }

        public void Draw(SpriteBatch spriteBatch) {
            // Draws two 20-pixel red ends and a gray middle of width minus 40, which is 60 for the
            // 100-wide paddle.
            spriteBatch.Draw(leftSprite, new Rectangle(Bounds().Left, Bounds().Top, 20, 10), new Color(175, 0, 0));
            spriteBatch.Draw(midSprite, new Rectangle(Bounds().Left + 20, Bounds().Top, width - 40, 10), new Color(100, 100, 100));
            spriteBatch.Draw(rightSprite, new Rectangle(Bounds().Right - 20, Bounds().Top, 20, 10), new Color(175, 0, 0));
        }
    }
}
