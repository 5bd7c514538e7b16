/*
 * Brick holds the state of one rectangular block: whether it is alive, its logical color, its
 * power-up, its hit rules and a flash animation step. Build brings a brick to life and sets flags
 * from its color, and Destroy clears them. Flash starts a short animation that Update moves one
 * step per call. Draw tints the sprite by color and lays a flash frame over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace Bounce
{
    class Brick
    {
        public enum PowerUps
        {
            None,
            SmallPaddle,
            NormalPaddle,
            LargePaddle,
            Split,
            PowerBall,
            ExtraBall,
            RegenWall
        }

        /// <summary>
        /// Destination rectangle for both the tinted sprite and the flash overlay in Draw.
        /// </summary>
        public Rectangle bounds;
        public bool alive;

        /// <summary>
        /// Used as a lookup key against named Color constants in Build and Draw; the tint actually
        /// drawn is a different, hand-picked color.
        /// </summary>
        public Color color; //Color of brick

        //Sprite of brick
        Texture2D sprite;
        Texture2D brickFlash;

        public bool unbreakable; //Is the brick impossible to destroy
        /// <summary>
        /// Build only ever sets these two flags to true, so they go back to false only through
        /// Destroy.
        /// </summary>
        public bool hitLeft; //Does this brick need to be hit twice before being destroyed

        /// <summary>
        /// Stays within 0 to 4: Update raises it while flash is set and lowers it back toward 0
        /// otherwise.
        /// </summary>
        int flashStep = 0; //Frame of the brickflash animation
        bool flash;

        public PowerUps powerUp;

        public Brick(Texture2D sprite, Texture2D brickFlash, Rectangle bounds)
        {
            this.sprite = sprite;
            this.bounds = bounds;
            this.brickFlash = brickFlash;

            // A new brick is invisible and inert until Build is called.
            alive = false;

            powerUp = PowerUps.None;
        }

        public void Flash()
        {
            // A trigger is ignored while a flash is rising or still winding back, so a repeated
            // hit does not restart the animation.
            if (!flash)
                if(flashStep == 0)
                    flash = true;
        }

        public void Update()
        {
            // Trace after Flash: the steps run 1, 2, 3, 4, the flag clears at 4, then 3, 2, 1, 0
            // over the next calls.
            if (flash)
                flashStep++;
            else if(flashStep != 0)
                flashStep--;

            if (flashStep == 4)
                flash = false;
        }

        //Build the block based on the color that's passed in
        public void Build(Color color, PowerUps powerUp)
        {
            this.color = color;

            alive = true;

            if (color == Color.Gold)
                hitLeft = true;

            if (color == Color.Gray)
                unbreakable = true;

            this.powerUp = powerUp;
        }

        //Destroy the block completely
        public void Destroy()
        {
            alive = false;
            hitLeft = false;
            unbreakable = false;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            //If the block is alive...
            if (alive)
            {
                // Any color not matched below is drawn untinted, in White.
                Color display = Color.White;

                //Choose which color to draw it in
                if (color == Color.Gray)
                {
                    display = new Color(74, 74, 74);
                }
                else if (color == Color.Red)
                {
                    display = new Color(175, 0, 0);
                }
                else if (color == Color.Green)
                {
                    display = new Color(8, 158, 0);
                }
                else if (color == Color.Blue)
                {
                    display = new Color(0, 92, 158);
                }
                else if (color == Color.Yellow)
                {
                    display = new Color(232, 228, 0);
                }
                else if (color == Color.Purple)
                {
                    display = new Color(94, 0, 189);
                }
                else if (color == Color.Orange)
                {
                    display = new Color(214, 157, 0);
                }
                else if (color == Color.Gold)
                {
                    display = new Color(222, 198, 44);
                }
                // The overlay drawn next reads a 50x20 frame at y = flashStep * 20, so step 3
                // samples rows 60 to 80 of brickFlash, and step 0 shows the top frame.
                spriteBatch.Draw(sprite, bounds, display); //Draw the block

                //Draw the brickflash on the block (Animation)
                spriteBatch.Draw(brickFlash, bounds, new Rectangle(0, flashStep * 20, 50, 20), Color.White);
            }
        }
    }
}
