/*
 * Simulates one ball of a brick-breaking game. A ball is parked above the paddle after
 * ReadyForLaunch and gets a heading and speed from LaunchRandom or Split. Each frame, Update moves
 * it, lets CheckPaddle and CheckWalls bounce it, and handles at most one brick hit, which can
 * score, break the brick and spawn a falling Power. Headings are unit vectors built from whole
 * degrees, and screen Y grows downward, so negative angles aim up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bounce {
    class Ball {
        public bool alive;
        public bool launched;
        public Vector2 position;
        Vector2 direction;
        public float speed;
        Texture2D sprite;
        Random random;
        Vector2 previousPosition;
        List<Brick> hitBricks;
        /// <summary>
        /// Indexed by position: 0 for a brick that does not break, 1 for a wall, 2 for a brick that
        /// breaks.
        /// </summary>
        List<SoundEffect> soundEffects;
        /// <summary>
        /// Counts brick bounces since ReadyForLaunch or the last nudge; once it passes 10, Update
        /// turns the heading by 0.2 radians and restarts the count.
        /// </summary>
        int bounces;
        /// <summary>
        /// Set by a paddle bounce and cleared by any wall or brick bounce, so a ball still
        /// overlapping the paddle next frame is not redirected again.
        /// </summary>
        bool hitPaddle = false;
        /// <summary>
        /// When set, the ball reflects only off gray bricks and goes straight through the rest;
        /// Split and LaunchRandom clear it.
        /// </summary>
        public bool powerBall;

        public Ball(Texture2D sprite, List<SoundEffect> soundEffects, int randomSeed) {
            alive = false;
            launched = false;
            this.sprite = sprite;
            this.soundEffects = soundEffects;
            random = new Random(randomSeed);
        }

        public void ReadyForLaunch() {
            alive = true;
            launched = false;
            bounces = 0;
        }

        public void Split(Vector2 position, float speed) {
            previousPosition = position;
            alive = true;
            launched = true;
            this.position = position;
            this.speed = speed;
            // Random.Next excludes max, so this is a whole degree from 0 to 359, with 0 and 180
            // swapped out by RandomAngle.
            direction = AngleToV2(MathHelper.ToRadians(RandomAngle(0, 360)));
            powerBall = false;
            Console.WriteLine("Split Successful!");
        }

        public void LaunchRandom() {
            previousPosition = position;
            speed = 10;
            // Whole degrees from -160 to -21: always upward, never within 20 degrees of
            // horizontal.
            direction = AngleToV2(MathHelper.ToRadians(RandomAngle(-160, -20)));
            launched = true;
            powerBall = false;
        }

        public Vector2 AngleToV2(float angle) {
            Vector2 V2 = Vector2.Zero;
            V2.X = (float)Math.Cos(angle);
            V2.Y = (float)Math.Sin(angle);
            V2.Normalize();
            return V2;
        }

        /// <summary>
        /// Swaps out exactly horizontal headings: 0 becomes -7 and -180 or 180 becomes -173, so the
        /// ball never runs flat.
        /// </summary>
        public float RandomAngle(int min, int max) {
            float angle = random.Next(min, max);
            if (angle == 0)
                angle = -7;
            if (angle == -180 || angle == 180)
                angle = -173;
            return angle;
        }

        /// <summary>
        /// Bounces the ball off the paddle at an angle set by where it lands, not by how it
        /// arrived.
        /// </summary>
        public void CheckPaddle(Paddle paddle) {
            if (paddle.Bounds().Intersects(Bounds()) && !hitPaddle) {
                hitPaddle = true;
                // Paddle.Bounds is 10 tall around the paddle's Y, so the ball's center goes 10
                // above the top and its 10-pixel box ends 5 above the paddle.
                position.Y = paddle.Bounds().Top - 10;

                // relative is paddle center minus ball X, clamped to half the width either way,
                // and len scales it to 0..40; with width 150, a ball 75 right of center gives 0,
                // the center gives 20, and 75 left gives 40.
                float relative = MathHelper.Clamp(paddle.Bounds().Center.X - position.X, paddle.width / 2 * -1, paddle.width / 2);
                float range = (paddle.width / 2) - (paddle.width / 2 * -1);
                float len = (relative - (paddle.width / 2 * -1)) / range;
                float angle = -20;
                len *= 40;

                // Runs once per whole number below len, taking 3.5 degrees off -20 each time, so
                // headings span -20 (up and right) to -160 (up and left).
                for (int i = 0; i < len; i++)
                    angle -= 3.5f;
                // len 20 lands exactly on -90, which is bent to -97 so a center hit never sends
                // the ball straight up.
                if (angle == -90)
                    angle = -97;
                direction = AngleToV2(MathHelper.ToRadians(angle));
            }
        }

        public float V2ToAngle(Vector2 direction) {
            return (float)Math.Atan2(direction.Y, direction.X);
        }

        public void Update(Brick[,] wall, Paddle paddle, List<Power> powers, List<Ball> balls) {
            if (alive) {
                if (!launched) {
                    position.Y = 600;
                    position.X = paddle.Bounds().Center.X;
                } else {
                    position += direction * speed;
                    if(bounces > 10) {
                        direction = AngleToV2(V2ToAngle(direction) + .2f);
                        bounces = 0;
                    }
                }
                CheckPaddle(paddle);
                CheckWalls(paddle, balls);
                UpdateHitBricksList(wall);

                // On any overlap, the ball rewinds to last frame's position and steps forward by
                // half-pixel moves until it touches one of the overlapping bricks, finding the one
                // it met first.
                if (hitBricks.Count > 0) {
                    position = previousPosition;
                    hitPaddle = false;

                    Brick collidedBrick = null;
                    int steps = 0;
                    bool abort = false;
                    while (true) {
                        position += direction * .5f;
                        foreach (Brick brick in hitBricks) {
                            if (brick.bounds.Intersects(Bounds())) {
                                collidedBrick = brick;
                                break;
                            }
                        }
                        if (collidedBrick != null) {
                            break;
                        }
                        else {
                            steps++;
                            // After 101 steps, about 50 pixels, with no contact, the ball is
                            // killed instead of bouncing.
                            if (steps > 100) {
                                Console.WriteLine("Collision brick can't be found, abort and reset.");
                                abort = true;
                                break;
                            }
                        }
                    }

                    if (abort) {
                        alive = false;
                    }
                    else {
                        Rectangle rect = Rectangle.Intersect(collidedBrick.bounds, Bounds());
                        bool topDown = false;
                        bool leftRight = false;

                        // The overlap's shape picks the side: wider than tall, or square, flips Y;
                        // taller flips X. For example, a 6 by 2 overlap flips Y.
                        if (rect.Width >= rect.Height)
                            topDown = true;
                        else
                            leftRight = true;
                        bounces++;

                        if (!powerBall) {
                            if (topDown)
                                direction.Y *= -1;
                            else if (leftRight)
                                direction.X *= -1;
                        }
                        else {
                            if (collidedBrick.color == Color.Gray) {
                                if (topDown)
                                    direction.Y *= -1;
                                else if (leftRight)
                                    direction.X *= -1;
                            }
                        }

                        // Unbreakable bricks, and bricks with hitLeft set, only flash and play
                        // sound 0 on this hit.
                        if (collidedBrick.unbreakable || collidedBrick.hitLeft) {
                            soundEffects[0].Play();
                            collidedBrick.Flash();
                        }

                        // Points are the color's base value times paddle.multi, so a Blue brick at
                        // multi 3 adds 45; unlisted colors such as Gray add nothing.
                        if (!collidedBrick.unbreakable && !collidedBrick.hitLeft) {
                            if (collidedBrick.color == Color.Red)
                                paddle.score += paddle.multi * 5;
                            else if (collidedBrick.color == Color.Green)
                                paddle.score += paddle.multi * 10;
                            else if (collidedBrick.color == Color.Blue)
                                paddle.score += paddle.multi * 15;
                            else if (collidedBrick.color == Color.Yellow)
                                paddle.score += paddle.multi * 20;
                            else if (collidedBrick.color == Color.Purple)
                                paddle.score += paddle.multi * 25;
                            else if (collidedBrick.color == Color.Orange)
                                paddle.score += paddle.multi * 30;
                            else if (collidedBrick.color == Color.Gold)
                                paddle.score += paddle.multi * 50;

                            collidedBrick.alive = false;
                            if (collidedBrick.color != Color.Gray)
                                paddle.multi++;
                            soundEffects[2].Play();
                            if (collidedBrick.powerUp != Brick.PowerUps.None) {
                                // The drop goes into the first inactive Power in the list; if
                                // every one is active, no token appears.
                                foreach (Power power in powers) {
                                    if (!power.alive) {
                                        string letter = "";
                                        Color color = Color.White;
                                        switch (collidedBrick.powerUp) {
                                            case Brick.PowerUps.LargePaddle:
                                                letter = "L";
                                                color = Color.Green;
                                                break;
                                            case Brick.PowerUps.NormalPaddle:
                                                letter = "N";
                                                color = Color.Yellow;
                                                break;
                                            case Brick.PowerUps.SmallPaddle:
                                                letter = "S";
                                                color = Color.Red;
                                                break;
                                            case Brick.PowerUps.Split:
                                                letter = "M";
                                                color = Color.Blue;
                                                break;
                                            case Brick.PowerUps.PowerBall:
                                                letter = "P";
                                                color = Color.Orange;
                                                break;
                                            case Brick.PowerUps.ExtraBall:
                                                letter = "+";
                                                color = Color.White;
                                                break;
                                            case Brick.PowerUps.RegenWall:
                                                letter = "R";
                                                color = Color.Purple;
                                                break;
                                        }
                                        power.Spawn(new Vector2(collidedBrick.bounds.Center.X, collidedBrick.bounds.Center.Y), color, letter);
                                        break;
                                    }
                                }
                            }
                        }
                        // hitLeft is cleared only after the break check, so such a brick survives
                        // this hit and, if breakable, breaks on the next.
                        if (collidedBrick.hitLeft) {
                            collidedBrick.hitLeft = false;
                        }
                    }
                }
                previousPosition = position;
            }
        }

        /// <summary>
        /// Field edges are left 140, right 1140, top 115 and bottom 720; side and top hits set the
        /// ball 10 pixels inside, reflect it and rearm the paddle.
        /// </summary>
        public void CheckWalls(Paddle paddle, List<Ball> balls) {
            if (Bounds().Left <= 140) {
                position.X = 150;
                direction.X *= -1;
                soundEffects[1].Play();
                hitPaddle = false;
            }
            if (Bounds().Right >= 1140) {
                position.X = 1130;
                direction.X *= -1;
                soundEffects[1].Play();
                hitPaddle = false;
            }
            if (Bounds().Top <= 115) {
                position.Y = 125;
                direction.Y *= -1;
                soundEffects[1].Play();
                hitPaddle = false;
            }
            if (Bounds().Bottom >= 720) {
                hitPaddle = false;
                // The count includes this ball, still alive, so 1 means it was the last in play;
                // only then is a life lost and the multiplier reset.
                int ballCount = 0;
                foreach (Ball ball in balls) {
                    if (ball.alive) {
                        ballCount++;
                    }
                }
                alive = false;
                if(ballCount == 1) {
                    paddle.multi = 1;
                    paddle.lives--;
                }
            }
        }

        public void UpdateHitBricksList(Brick[,] wall) {
            hitBricks = new List<Brick>();
            foreach (Brick brick in wall)
                if (brick.alive && brick.bounds.Intersects(Bounds()))
                    hitBricks.Add(brick);
        }

        public Rectangle Bounds() {
            return new Rectangle((int)position.X - 5, (int)position.Y - 5,
                                 10, 10);
        }
        public void Draw(SpriteBatch spriteBatch) {
            if (alive) {
                spriteBatch.Draw(sprite, Bounds(), Color.White);
            }
        }
    }
}
