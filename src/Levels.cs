using System;
using Microsoft.Xna.Framework;

namespace Bounce
{
    /// <summary>
    /// The zones of the game: builds a zone's layout onto the wall one row a frame.
    /// </summary>
    class Levels
    {
        /// <summary>
        /// Set from the table, so it always matches the number of layouts (15). Zones run from 1 to
        /// this value.
        /// </summary>
        public int numberOfLevels;
        public bool loading; //Is a zone still being placed on the wall

        //One string of 20 characters per row, from the top; rows not written are empty.
        //. none, r red, g green, b blue, y yellow, p purple, o orange, * gold, # gray
        static readonly string[][] layouts =
        {
            new[] { "....................", "rrrrrrrrrrrrrrrrrrrr", "gggggggggggggggggggg", "bbbbbbbbbbbbbbbbbbbb",
                    "yyyyyyyyyyyyyyyyyyyy" },
            new[] { "pppppppppppppppppppp", "o..................o", "o.rrrrrrrrrrrrrrrr.o", "o.r..............r.o",
                    "o.r.gggggggggggg.r.o", "o.r..............r.o", "o.rrrrrrrrrrrrrrrr.o", "o..................o",
                    "pppppppppppppppppppp" },
            new[] { "b.b.b.b.b.b.b.b.b.b.", ".y.y.y.y.y.y.y.y.y.y", "g.g.g.g.g.g.g.g.g.g.", ".r.r.r.r.r.r.r.r.r.r",
                    "p.p.p.p.p.p.p.p.p.p.", ".o.o.o.o.o.o.o.o.o.o" },
            new[] { "********************", "rrrrrrrrrrrrrrrrrrrr", "oooooooooooooooooooo", "yyyyyyyyyyyyyyyyyyyy",
                    "gggggggggggggggggggg", "bbbbbbbbbbbbbbbbbbbb", "pppppppppppppppppppp" },
            new[] { "....................", "..bbbb..bbbb..bbbb..", "..bbbb..bbbb..bbbb..", "..####..####..####..",
                    "....................", "yyy..yyyy..yyyy..yyy", "ggg..gggg..gggg..ggg" },
            new[] { ".........rr.........", "........rggr........", ".......rgbbgr.......", "......rgbyybgr......",
                    ".....rgbyppybgr.....", "......rgbyybgr......", ".......rgbbgr.......", "........rggr........",
                    ".........rr........." },
            new[] { "pppppppppppppppppppp", "o*oo*oo*oo*oo*oo*oo*", "pppppppppppppppppppp", "....................",
                    "####..########..####" },
            new[] { "rgbyporgbyporgbyporg", "rgbyporgbyporgbyporg", "rgbyporgbyporgbyporg", "rgbyporgbyporgbyporg",
                    "....................", "********************" },
            new[] { ".........**.........", "........yyyy........", ".......oooooo.......", "......rrrrrrrr......",
                    ".....pppppppppp.....", "....bbbbbbbbbbbb....", "...gggggggggggggg...", "..################.." },
            new[] { "####################", "#rrrrrrrr##rrrrrrrr#", "#r......r##r......r#", "#r.yyyy.r##r.yyyy.r#",
                    "#r......r##r......r#", "#rrrrrrrr##rrrrrrrr#", "#........##........#" },
            new[] { "r....r....r....r....", ".g....g....g....g...", "..b....b....b....b..", "...y....y....y....y.",
                    "....p....p....p....p", "o....o....o....o....", ".*....*....*....*..." },
            new[] { "bbbbbbbb....bbbbbbbb", "b******b....b******b", "bbbbbbbb....bbbbbbbb", "....................",
                    "....gggggggggggg....", "....g##########g....", "....gggggggggggg...." },
            new[] { "yyyyyyyyyyyyyyyyyyyy", "oooooooooooooooooooo", "rrrrrrrrrrrrrrrrrrrr", "pppppppppppppppppppp",
                    "bbbbbbbbbbbbbbbbbbbb", "gggggggggggggggggggg", "yyyyyyyyyyyyyyyyyyyy", "oooooooooooooooooooo",
                    "##..##..##..##..##.." },
            new[] { ".******************.", ".*pppppppppppppppp*.", ".*p**************p*.", ".*p*oooooooooooo*p*.",
                    ".*p**************p*.", ".*pppppppppppppppp*.", ".******************.", "....................",
                    "##....########....##" },
            new[] { "********************", "*rrrrrrrrrrrrrrrrrr*", "*o################o*", "*oyyyyyyyyyyyyyyyyo*",
                    "*ogbbbbbbbbbbbbbbgo*", "*ogbppppppppppppbgo*", "*ogbbbbbbbbbbbbbbgo*", "*oyyyyyyyyyyyyyyyyo*",
                    "*oooooooooooooooooo*", "********************" }
        };

        /// <summary>
        /// Each string must hold at least as many characters as the wall has columns (20), or
        /// Update throws when it reads that row.
        /// </summary>
        string[] layout; //Layout of the zone being built
        /// <summary>
        /// This counts from 0 up to the wall's height. It goes past the end of the layout, because
        /// the wall can hold more rows than a layout has.
        /// </summary>
        int row; //Next row of the wall to place
        Random random; //Draws the power-ups, seeded by the zone so a zone is the same each time

        public Levels()
        {
            numberOfLevels = layouts.Length;
            loading = false;
        }

        //Take the layout of a zone (the first is 1); Update places it on the wall
        public void BuildLevel(int level)
        {
            // The zone number starts at 1. A zone of 0, or one above numberOfLevels, throws
            // IndexOutOfRangeException.
            layout = layouts[level - 1];
            // Seeded by the zone number, so rebuilding a zone always draws the same power-ups. The
            // tests compare two builds of zone 10 to check this.
            random = new Random(level);
            row = 0;
            loading = true;
        }

        //Place the next row of the layout on the wall; cells without a brick are white and dead
        public void Update(Brick[,] wall)
        {
            if (loading)
            {
                for (int column = 0; column < wall.GetLength(1); column++)
                {
                    // Rows past the end of the layout read as '.', so every row of the wall is
                    // rewritten. Bricks left over from the last zone turn white.
                    Color color = BrickColor(row < layout.Length ? layout[row][column] : '.');

                    if (color == Color.White)
                    {
                        wall[row, column].color = Color.White;
                    }
                    else
                    {
                        Brick.PowerUps powerUp = Brick.PowerUps.None;
                        //A gray brick never breaks, so it carries no power-up
                        if (color != Color.Gray && random.Next(10) == 0)
                            powerUp = (Brick.PowerUps)random.Next(1, 8);

                        wall[row, column].Build(color, powerUp);
                    }
                }

                row++;
                // Loading ends after one Update per wall row: 15 frames for the game's wall,
                // however short the layout is. After that, Update does nothing until the next
                // BuildLevel.
                if (row == wall.GetLength(0))
                    loading = false;
            }
        }

        /// <summary>
        /// Any character not listed, including '.', gives White, which means an empty cell.
        /// </summary>
        static Color BrickColor(char brick)
        {
            switch (brick)
            {
                case 'r': return Color.Red;
                case 'g': return Color.Green;
                case 'b': return Color.Blue;
                case 'y': return Color.Yellow;
                case 'p': return Color.Purple;
                case 'o': return Color.Orange;
                case '*': return Color.Gold;
                case '#': return Color.Gray;
                default: return Color.White;
            }
        }
    }
}
