/*
 * Runs a brick-breaking game as a state machine over GameModes. Each frame, Update reads the
 * keyboard and the chosen gamepad and hands control to one per-mode update method. It then stores
 * those readings as the previous frame's, so that presses are detected as up-last-frame,
 * down-this-frame. Draw switches on the same mode inside a single SpriteBatch Begin/End pair. Play
 * moves from Splash to Start, Menu and Game, branches to Pause, GameOver and HighScore, and
 * returns to Menu. Fields shared across modes hold the scrolling star background, the fading
 * screen message, the brick wall, balls and powers, and the high-score list that is saved through
 * the static appSettings as "name=score=level" strings.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using System.Collections.Generic;
#endregion

namespace Bounce
{
    public class Game : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Update and Draw both switch on this value; Pause draws the game screen and then its own
        /// overlay on top.
        /// </summary>
        enum GameModes { Splash, Start, Menu, Game, Pause, GameOver, HighScore };
        
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        List<Ball> balls;

        /// <summary>
        /// Indexed [row, column], 15 rows by 20 columns. Initialize builds it once, and later
        /// levels reuse the same Brick objects by resetting their fields instead of allocating new
        /// ones.
        /// </summary>
        Brick[,] wall;

        Levels levels;

        Paddle paddle;
        Music music;

        Texture2D px;
        Texture2D frame;
        Texture2D stars;
        Texture2D brick;
        Texture2D leftSprite;
        Texture2D midSprite;
        Texture2D rightSprite;
        Texture2D brickFlash;
        Texture2D power;
        Texture2D torvanex;
        Texture2D underline;
        Texture2D help;
        Texture2D ballSprite;

        SpriteFont smallFont;
        SpriteFont largeFont;
        SpriteFont mediumFont;

        /// <summary>
        /// Two copies of the stars texture kept 720 pixels apart vertically, so that while
        /// UpdateBackground scrolls them one always covers the screen.
        /// </summary>
        Vector2 firstPos;
        Vector2 secondPos;

        List<SoundEffect> soundEffects;
        List<Song> songs;

        List<Power> powers;

        /// <summary>
        /// Pixels the background moves per frame: 1 in normal play, ramped up to 15 during a warp.
        /// </summary>
        float bgSpeed = 1.0f;
        /// <summary>
        /// warpBegin marks the speed-up phase and warping the hold-then-slow-down phase;
        /// warpElapsed counts milliseconds since full speed was reached.
        /// </summary>
        bool warpBegin;
        bool warping;
        float warpElapsed;

        GameModes gameMode;

        int currentLevel = 0;

        /// <summary>
        /// messageColor is the grey level (0 to 255) the message is drawn with, so raising and
        /// lowering it fades the text; messageLength is the number of milliseconds before the
        /// fade-out starts.
        /// </summary>
        string screenMessage;
        float messageElapsed;
        float messageLength;
        int messageColor;
        bool messageVisible;
        bool fadeIn;

        /// <summary>
        /// Start-screen fade value; startIn picks whether it tints an opaque white-to-black flash
        /// or the alpha of a black overlay.
        /// </summary>
        int startAlpha = 255;
        /// <summary>
        /// Title Y position. The menu slides it from 260 up to 200 at 5 pixels per frame (12
        /// frames), and the menu items are drawn only once it reaches 200.
        /// </summary>
        float titlePos = 260;

        float startPos = 0;

        bool startIn = true;
        int logoAlpha = 0;
        
        float elapsed = 0;
        int overlayAlpha = 0;

        /// <summary>
        /// state holds this frame's keyboard and oldState last frame's; comparing the two turns
        /// held keys into single presses.
        /// </summary>
        KeyboardState state;
        KeyboardState oldState;

        int menuSelected = 0;
        Vector2 underlinePos;

        bool menuCredits = false;
        bool menuHelp = false;

        /// <summary>
        /// The controller that pressed Start on the Start screen; every gamepad read and
        /// ButtonPressed check uses it.
        /// </summary>
        PlayerIndex index = PlayerIndex.One;

        GamePadState padState;
        GamePadState oldPadState;

        bool menuLevel = false;
        /// <summary>
        /// One-based level chosen in the level-select submenu, clamped each menu frame to 1 through
        /// appSettings.highestLevel.
        /// </summary>
        int selectedLevel = 1;

        /// <summary>
        /// True until the current score has been recorded, so HighScore mode adds and saves it only
        /// on its first frame; leaving the screen sets it back to true.
        /// </summary>
        bool scoreProcedure = true;

        bool updateLatestLevel = false;

        List<ScoreEntry> scores;
        /// <summary>
        /// Loaded in Initialize before any scores are parsed from it; public and static, so it is
        /// reached through the type rather than this instance.
        /// </summary>
        public static AppSettings appSettings;

        public static ForceFeedback forceFeedback;

        /// <summary>
        /// Drawn at the top-left corner over every mode each frame; the four-button score reset
        /// sets it.
        /// </summary>
        string debug = "";

        /// <summary>
        /// Set by AddNewScore and cleared when the high-score screen is left.
        /// </summary>
        bool newHighScore = false;
        bool scoreInList = false;
        /// <summary>
        /// The graphics device manager has to be created in the constructor. The gamer services
        /// component is added here so that the Guide and Gamer calls used later have a running
        /// service.
        /// </summary>
        public Game()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Components.Add(new GamerServicesComponent(this));
        }

        /// <summary>
        /// Loads the settings, scores and all content, and builds the game objects in their
        /// starting positions. The base.Initialize call at the end also runs LoadContent, which
        /// creates spriteBatch before the first Draw.
        /// </summary>
        protected override void Initialize()
        {
            appSettings = AppSettings.Load();
            // Must follow AppSettings.Load, because it parses the stored score strings.
            scores = SortHighScores();
            
            forceFeedback = new ForceFeedback();

            px = Content.Load<Texture2D>("px");
            frame = Content.Load<Texture2D>("frame");
            stars = Content.Load<Texture2D>("stars");
            brick = Content.Load<Texture2D>("brick");
            leftSprite = Content.Load<Texture2D>("leftSprite");
            midSprite = Content.Load<Texture2D>("midSprite");
            rightSprite = Content.Load<Texture2D>("rightSprite");
            brickFlash = Content.Load<Texture2D>("brickFlash");
            power = Content.Load<Texture2D>("power");
            torvanex = Content.Load<Texture2D>("madfoxlogo");
            underline = Content.Load<Texture2D>("underline");
            help = Content.Load<Texture2D>("help");
            ballSprite = Content.Load<Texture2D>("ballSprite");

            smallFont = Content.Load<SpriteFont>("smallFont");
            largeFont = Content.Load<SpriteFont>("largeFont");
            mediumFont = Content.Load<SpriteFont>("mediumFont");

            // All three effects go, as one list, to each Ball.
            soundEffects = new List<SoundEffect>();
            soundEffects.Add(Content.Load<SoundEffect>("hitHigh"));
            soundEffects.Add(Content.Load<SoundEffect>("hitMid"));
            soundEffects.Add(Content.Load<SoundEffect>("hitLow"));

            // Index 0 is the menu track that the splash screen starts; StartNewGame selects index
            // 4.
            songs = new List<Song>();
            songs.Add(Content.Load<Song>("menu"));
            songs.Add(Content.Load<Song>("set1"));
            songs.Add(Content.Load<Song>("set2"));
            songs.Add(Content.Load<Song>("set3"));
            songs.Add(Content.Load<Song>("set4"));

            gameMode = GameModes.Splash;

            powers = new List<Power>();
            // A fixed pool of ten power objects that is reused by switching their alive flag,
            // never grown.
            for (int i = 0; i < 10; i++) powers.Add(new Power(power,smallFont));

            // Four balls share the sprite and sound list, each given its own integer argument;
            // UpdateGame launches and readies only balls[0].
            balls = new List<Ball>();
            balls.Add(new Ball(ballSprite,soundEffects,4223));
            balls.Add(new Ball(ballSprite, soundEffects, 234214));
            balls.Add(new Ball(ballSprite, soundEffects, 123));
            balls.Add(new Ball(ballSprite, soundEffects, 42));

            // Y stays fixed under the menu line; UpdateMenu moves only X to the selected item.
            underlinePos = new Vector2(215, 405);

            paddle = new Paddle(leftSprite, midSprite, rightSprite);

            // The second copy starts covering the screen and the first sits one screen height
            // above it.
            firstPos = new Vector2(0,-720);
            secondPos = new Vector2(0,0);

            levels = new Levels();

            wall = new Brick[15,20];

            
            // The brick in column i and row j sits at (140 + 50i, 140 + 20j) with size 50x20. For
            // example, column 19, row 14 lands at (1090, 420), so the grid spans x 140 to 1140 and
            // y 140 to 440.
            for (int i = 0; i < 20; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    wall[j,i] = new Brick(brick,brickFlash,new Rectangle(140+(i*50),140+(j*20),50,20));
                }
            }
            // The X that centres "Press Start" on the 1280-pixel-wide screen: 640 minus half the
            // measured width.
            startPos = 640 - mediumFont.MeasureString("Press Start").X / 2;

            // The hard-coded full-screen rectangles (1280x720) and the centring around x 640 and y
            // 360 throughout the draw code assume this back buffer size.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.IsFullScreen = false;
            graphics.ApplyChanges();

            music = new Music(songs);

           
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            
        }

        protected override void UnloadContent()
        {
            
        }

        /// <summary>
        /// Starts the background speed-up; UpdateWarp, called every Game frame, moves the warp
        /// along.
        /// </summary>
        public void StartWarp()
        {
            warpBegin = true;
            warpElapsed = 0;
        }

        /// <summary>
        /// Speed rises 1 per frame, from 1 to 15 in 14 frames, and then warping begins. After 4000
        /// ms of warping the speed drops 0.5 per frame and reaches 1 after 28 frames; the steps of
        /// 0.5 are exact in binary floating point, so the equality test is met. While warping is
        /// set, UpdateGame will not launch the ball.
        /// </summary>
        public void UpdateWarp(GameTime gameTime)
        {
            if (warpBegin)
            {
                bgSpeed += 1f;

                if (bgSpeed >= 15)
                {
                    bgSpeed = 15;
                    warpBegin = false;
                    warping = true;

                    
                }

            }

            if (warping)
            {
                warpElapsed += gameTime.ElapsedGameTime.Milliseconds;

                if (warpElapsed > 4000)
                {
                    bgSpeed -= 0.5f;
                    if (bgSpeed == 1)
                    {
                        warping = false;
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while another message is still showing. Callers that must replace the current
        /// message set messageVisible to false first.
        /// </summary>
        public void NewMessage(string message, float length)
        {
            if (!messageVisible)
            {
                screenMessage = message;
                messageLength = length;
                messageColor = 0;
                messageVisible = true;
                messageElapsed = 0;
                fadeIn = true;
            }
        }

        /// <summary>
        /// level is one-based. Setting currentLevel to level − 1 and killing every brick makes
        /// UpdateGame see an empty wall on its first frame and run its level-cleared path. That
        /// path increments currentLevel back to level, builds it and shows the warp message. For
        /// example, choosing level 1 sets currentLevel to 0, which then becomes 1 with
        /// BuildLevel(1).
        /// </summary>
        private void StartNewGame(int level)
        {
            // In trial mode only two levels are counted, so clearing level 2 reaches the
            // end-of-game branch in UpdateGame.
            if (Guide.IsTrialMode) 
            {
                levels.numberOfLevels = 2;
            }
            currentLevel = level - 1;
            paddle.score = 0;
            paddle.multi = 0;
            gameMode = GameModes.Game;
            menuLevel = false;
            paddle.Reset();
            foreach (Brick b in wall)
            {
                b.alive = false;
            }
            foreach (Power p in powers) p.alive = false;
            music.SetTrack(4);
            music.FadeTracks();
            music.leftGame = false;
        }

        /// <summary>
        /// Fades in at +10 grey per frame, reaching 255 after 26 frames. messageElapsed counts from
        /// when the message started, fade-in included, and once it passes messageLength the text
        /// fades out at −10 per frame. When the text is gone during GameOver, the mode moves on to
        /// HighScore with the overlay cleared.
        /// </summary>
        public void UpdateScreenMessage(GameTime gameTime)
        {
            if (messageVisible)
            {
                if (fadeIn)
                {
                    messageColor += 10;

                    if (messageColor >= 255)
                    {
                        messageColor = 255;
                        fadeIn = false;
                    }
                }

                messageElapsed += gameTime.ElapsedGameTime.Milliseconds;

                if (messageElapsed > messageLength)
                {
                    messageColor -= 10;
                    if (messageColor <= 0)
                    {
                        messageColor = 0;
                        messageVisible = false;
                        if (gameMode == GameModes.GameOver)
                        {
                            overlayAlpha = 0;
                            gameMode = GameModes.HighScore;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Called twice per Game frame to decide whether to ready a new ball or end the game.
        /// </summary>
        public int NumberOfBallsAlive()
        {
            int total = 0;
            foreach (Ball b in balls)
            {
                if (b.alive)
                {
                    total += 1;
                }
            }

            return total;
        }

        /// <summary>
        /// The order matters. Input is read before dispatch, and the previous states are saved only
        /// after the mode and music updates, so ButtonPressed and the key checks compare this frame
        /// against the last one.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {

            state = Keyboard.GetState();
            padState = GamePad.GetState(index);

            forceFeedback.Update(gameTime);
            switch (gameMode)
            {
                case GameModes.Splash:
                    UpdateSplash(gameTime);
                    break;
                case GameModes.Start:
                    UpdateStart();
                    break;
                case GameModes.Menu:
                    UpdateMenu();
                    break;
                case GameModes.GameOver:
                    UpdateGameOver(gameTime);
                    break;
                case GameModes.Game:
                    UpdateGame(gameTime);
                    break;
                case GameModes.Pause:
                    UpdatePause();
                    break;
                case GameModes.HighScore:
                    UpdateHighScore(gameTime);
                    break;
            }

            music.UpdateMusic(gameTime);
            oldPadState = padState;
            oldState = state;
            base.Update(gameTime);
        }

        /// <summary>
        /// True only on the single frame the button goes from up to down on the active controller;
        /// holding it returns false on later frames.
        /// </summary>
        public bool ButtonPressed(Buttons button)
        {
            if (oldPadState.IsButtonUp(button) && padState.IsButtonDown(button)) return true;
            return false;
        }

        /// <summary>
        /// Three submenu flags (level select, help, credits) gate the gamepad input. Left and right
        /// move between the four items only when no submenu is open, and up and down change the
        /// level only in level select. A, or Enter, either opens the highlighted item or, in level
        /// select, starts the game. Both values are clamped at the end, and then the underline is
        /// placed.
        /// </summary>
        private void UpdateMenu()
        {
            UpdateBackground();

            titlePos -= 5;

            if (titlePos < 200) titlePos = 200;
          
            // In trial mode Start opens the purchase screen; if that call throws, a sign-in prompt
            // is shown instead.
            if (Guide.IsTrialMode)
            {
                if (ButtonPressed(Buttons.Start))
                {
                    try
                    {
                        Guide.ShowMarketplace(index);
                    }
                    catch
                    {
                        Guide.ShowSignIn(1,true);
                    }
                }
            }

            // Back returns to the "Press Start" screen.
            if (ButtonPressed(Buttons.Back))
            {
                gameMode = GameModes.Start;
            }
            // The scores reset on the frame the last of the four buttons goes down while the other
            // three are held.
            if (padState.IsButtonDown(Buttons.Y) && padState.IsButtonDown(Buttons.X) && padState.IsButtonDown(Buttons.A) && padState.IsButtonDown(Buttons.B)
                && (ButtonPressed(Buttons.Y) || ButtonPressed(Buttons.X) || ButtonPressed(Buttons.A) || ButtonPressed(Buttons.B)))
            {
                debug = "Scores Reset";
                ResetHighscores();
            }
            if (menuLevel && ButtonPressed(Buttons.A))
            {
                StartNewGame(selectedLevel);
            }
            if (ButtonPressed(Buttons.B))
            {
                menuCredits = false;
                menuHelp = false;
                menuLevel = false;
            }
            // The stick counts as a press only on the frame it crosses the 0.2 threshold. For
            // example, X moving from 0.1 to 0.5 increments once, and holding it at 0.5 does not
            // repeat.
            if (oldPadState.ThumbSticks.Left.X < 0.2f && padState.ThumbSticks.Left.X > 0.2f && !menuCredits && !menuHelp && !menuLevel)
            {
                menuSelected++;
            }

            if (oldPadState.ThumbSticks.Left.X > -0.2f && padState.ThumbSticks.Left.X < -0.2f && !menuCredits && !menuHelp && !menuLevel)
            {
                menuSelected--;
            }

            if (oldPadState.ThumbSticks.Left.Y < 0.2f && padState.ThumbSticks.Left.Y > 0.2f && !menuCredits && !menuHelp && menuLevel)
            {
                selectedLevel++;
            }

            if (oldPadState.ThumbSticks.Left.Y > -0.2f && padState.ThumbSticks.Left.Y < -0.2f && !menuCredits && !menuHelp && menuLevel)
            {
                selectedLevel--;
            }


            if (ButtonPressed(Buttons.DPadLeft) && !menuCredits && !menuHelp && !menuLevel)
            {
                menuSelected--;
            }
            if (ButtonPressed(Buttons.DPadRight) && !menuCredits && !menuHelp && !menuLevel)
            {
                menuSelected++;
            }

            if (ButtonPressed(Buttons.DPadUp) && !menuCredits && !menuHelp && menuLevel)
            {
                selectedLevel++;
            }
            if (ButtonPressed(Buttons.DPadDown) && !menuCredits && !menuHelp && menuLevel)
            {
                selectedLevel--;
            }

            // The menuSelected value chosen above with the stick or D-pad decides which submenu
            // opens; 3 exits the game.
            if (ButtonPressed(Buttons.A))
            {
               
                switch (menuSelected)
                {
                    case 0:
                        menuLevel = true;
                        break;
                    case 1:
                        menuHelp = true;
                        break;
                    case 2:
                        menuCredits = true;
                        break;
                    case 3:
                        Exit();
                        break;
                }
            }

            // The keyboard mirror of the gamepad handling: Enter starts the game from level
            // select, Escape closes the submenus.
            if (menuLevel && oldState.IsKeyUp(Keys.Enter) && state.IsKeyDown(Keys.Enter)) 
            {
                StartNewGame(selectedLevel);
            }

            if (oldState.IsKeyUp(Keys.Escape) && state.IsKeyDown(Keys.Escape)) 
            {
                menuCredits = false;
                menuHelp = false;
                menuLevel = false;
            }

            // The arrow keys are not gated by the submenu flags; the clamps below keep both values
            // in range whichever input changed them.
            if (oldState.IsKeyUp(Keys.Up) && state.IsKeyDown(Keys.Up)) selectedLevel++;
            if (oldState.IsKeyUp(Keys.Down) && state.IsKeyDown(Keys.Down)) selectedLevel--;

            if (oldState.IsKeyUp(Keys.Left) && state.IsKeyDown(Keys.Left)) menuSelected--;
            if (oldState.IsKeyUp(Keys.Right) && state.IsKeyDown(Keys.Right)) menuSelected++;


            if (oldState.IsKeyUp(Keys.Enter) && state.IsKeyDown(Keys.Enter)) 
            {
                switch (menuSelected)
                {
                    case 0:
                        menuLevel = true;
                        break;
                    case 1:
                        menuHelp = true;
                        break;
                    case 2:
                        menuCredits = true;
                        break;
                    case 3:
                        Exit();
                        break;
                }
            }

            // Applied after every input change, so out-of-range increments from either device are
            // pulled back within the same frame.
            selectedLevel = MathHelper.Clamp(selectedLevel, 1, appSettings.highestLevel);
            menuSelected = MathHelper.Clamp(menuSelected, 0, 3);

            // The underline X for items 0 to 3, in the order DrawMenu prints them: Start Game,
            // Instructions, Credits, Exit.
            if (menuSelected == 0)
            {
                underlinePos.X = 185;
            }
            else if (menuSelected == 1)
            {
                underlinePos.X = 473;
            }
            else if (menuSelected == 2)
            {
                underlinePos.X = 725;
            }
            else if (menuSelected == 3)
            {
                underlinePos.X = 910;
            }
        }

        /// <summary>
        /// Sets the unlocked level to 0, clears and saves the settings, then re-parses scores so
        /// the in-memory list matches what was stored.
        /// </summary>
        private void ResetHighscores()
        {
            appSettings.highestLevel = 0;
            appSettings.Clear();
            appSettings.Save();
            scores = SortHighScores();
        }

        /// <summary>
        /// In the startIn phase startAlpha drops 10 per frame from 255, fading an opaque white
        /// rectangle toward black. Once it falls below 10 (5, after 25 frames) it resets to 255 and
        /// drives a black overlay's alpha down to 0, revealing the stars.
        /// </summary>
        private void UpdateStart()
        {
            UpdateBackground();
            if (startIn) startAlpha -= 10;
            if (startAlpha < 10 && startIn)
            {
                startAlpha = 255;
                startIn = false;
            }

            if (!startIn) startAlpha -= 10;
            if (startAlpha < 0 && !startIn)
            {
                startAlpha = 0;
            }

            // padState was already read from the previous index this frame. A Start press on
            // another controller therefore registers on the next frame, when the new controller's
            // down state is compared with the old one's up state.
            if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Start)) index = PlayerIndex.One;
            if (GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.Start)) index = PlayerIndex.Two;
            if (GamePad.GetState(PlayerIndex.Three).IsButtonDown(Buttons.Start)) index = PlayerIndex.Three;
            if (GamePad.GetState(PlayerIndex.Four).IsButtonDown(Buttons.Start)) index = PlayerIndex.Four;

            if ((oldState.IsKeyUp(Keys.S) && state.IsKeyDown(Keys.S)) || ButtonPressed(Buttons.Start))
            {
                try
                {
                    // If no gamer is signed in on that controller, the lookup throws and the name
                    // falls back to "Guest".
                    paddle.playername = Gamer.SignedInGamers[index].Gamertag;
                }
                catch
                {
                    paddle.playername = "Guest";
                }
                
                forceFeedback.SetActiveController(index);
                gameMode = GameModes.Menu;
            }
        }

        /// <summary>
        /// Timeline in milliseconds: from 0 to 500 only the white background shows, and from 500 to
        /// 2000 the logo fades in at +10 alpha per frame (capped at 255). It holds until 3000, then
        /// fades out at −10 per frame. When the alpha drops below 10, the menu track starts and the
        /// mode moves to Start.
        /// </summary>
        private void UpdateSplash(GameTime gameTime)
        {
            elapsed += gameTime.ElapsedGameTime.Milliseconds;

            if (elapsed > 500 && elapsed < 2000)
            {
                logoAlpha += 10;
                if (logoAlpha > 250) logoAlpha = 255;
            }

            if (elapsed > 3000)
            {
                logoAlpha -= 10;
                if (logoAlpha < 10)
                {
                    logoAlpha = 0;
                    music.SetTrack(0);
                    music.FadeIn();
                    gameMode = GameModes.Start;
                }
            }
        }

        /// <summary>
        /// The black overlay rises 10 per frame. The game-over message only advances once the
        /// overlay passes 200 (210, after 21 frames), so the message timing starts after the screen
        /// has mostly darkened.
        /// </summary>
        private void UpdateGameOver(GameTime gameTime)
        {
            overlayAlpha += 10;
            if (overlayAlpha > 250) overlayAlpha = 255;
            if (overlayAlpha > 200)UpdateScreenMessage(gameTime);
        }

        /// <summary>
        /// P or Start resumes play and fades the music back in. Back abandons the game, closing any
        /// open submenus and stopping the music with leftGame set.
        /// </summary>
        private void UpdatePause()
        {
            if (oldState.IsKeyUp(Keys.P) && state.IsKeyDown(Keys.P))
            {

                gameMode = GameModes.Game;
                music.FadeIn();
            }
            if (ButtonPressed(Buttons.Start))
            {
                gameMode = GameModes.Game;
                music.FadeIn();
            }
            if (ButtonPressed(Buttons.Back))
            {
                menuLevel = false;
                menuCredits = false;
                menuHelp = false;

                music.leftGame = true;
                music.Stop();

                gameMode = GameModes.Menu;
                
            }
        }

        /// <summary>
        /// Counts live bricks that are not grey; grey bricks are left out of the count, so a level
        /// is cleared when only grey ones remain.
        /// </summary>
        private void UpdateGame(GameTime gameTime)
        {

            int total = 0;
            foreach (Brick b in wall)
            {
                if (b.alive && b.color != Color.Gray)
                {
                    total += 1;
                }
            }

            // Opening the system guide pauses the game.
            if (Guide.IsVisible)
            {
                gameMode = GameModes.Pause;
                music.FadeOut();
                
            }

            if (ButtonPressed(Buttons.Y))
            {
                music.Toggle();
                NewMessage("Music Toggled", 500);
            }

            if (ButtonPressed(Buttons.Start))
            {
                music.FadeOut();
                gameMode = GameModes.Pause;
            }

            // Only balls[0] is launched by hand, and never during a warp.
            if (ButtonPressed(Buttons.A) && !balls[0].launched && !warping)
            {
                balls[0].LaunchRandom();
            }

            // S empties the wall. On the next frame the count above is 0 and the level-cleared
            // path runs.
            if (oldState.IsKeyUp(Keys.S) && state.IsKeyDown(Keys.S))
            {
                foreach (Brick b in wall)
                {
                    b.alive = false;
                    b.color = Color.Black;
                    b.powerUp = Brick.PowerUps.None;
                    b.hitLeft = false;
                    b.unbreakable = false;
                }
            }

            if (oldState.IsKeyUp(Keys.P) && state.IsKeyDown(Keys.P))
            {
                music.FadeOut();
                gameMode = GameModes.Pause;
            }

            // if (level is beaten)
            if (total == 0 && !levels.loading)
            {
                // With two trial levels, clearing level 2 leaves currentLevel at 2, which is at
                // least 2, so the game ends here.
                if (currentLevel >= levels.numberOfLevels)
                {
                    music.FadeOut();
                    gameMode = GameModes.GameOver;
                    messageVisible = false;
                    NewMessage("Congratulations",3000);
                    

 
                    if (Guide.IsTrialMode)
                    {
                        NewMessage("End of Trial", 3000);
                    }

                }
                else
                {
                forceFeedback.Buzz(4000, 0.5f);
                foreach (Ball b in balls)
                {
                    b.alive = false;
                    b.launched = false;
                }
            
                foreach (Brick b in wall)
                {
                    b.alive = false;
                    b.color = Color.Black;
                    b.powerUp = Brick.PowerUps.None;
                    b.hitLeft = false;
                    b.unbreakable = false;
                }

                foreach (Power p in powers) p.alive = false;

                // Incremented before the message is built, so leaving zone 3 shows "Warping to
                // Zone 4".
                currentLevel++;
                messageVisible = false;
                NewMessage("Warping to Zone " + currentLevel, 2000);
                StartWarp();
                levels.BuildLevel(currentLevel);
                
                }          
      
            }
            
            // These run every Game frame whether or not a level was just cleared.
            levels.Update(wall);
            UpdateScreenMessage(gameTime);
            UpdateWarp(gameTime);
            UpdateBackground();

            // A new ball is readied while lives is 0 or more, so the game ends only when lives
            // falls below 0 with no ball alive.
            if (NumberOfBallsAlive() == 0 && !levels.loading && paddle.lives >= 0)
            {
                balls[0].ReadyForLaunch();
            }
            else if (NumberOfBallsAlive() == 0 && paddle.lives < 0)
            {
                music.FadeOut();
                gameMode = GameModes.GameOver;
                messageVisible = false;
                NewMessage("Game Over", 3000);
            }

            if (state.IsKeyDown(Keys.Space) && oldState.IsKeyUp(Keys.Space) && !balls[0].launched && !warping)
            {
                balls[0].LaunchRandom();
            }

            paddle.Update(state,padState,balls);
     
            if (firstPos.X < -140) firstPos.X = 140;
            if (firstPos.X > 140) firstPos.X = 140;
            if (secondPos.X < -140) secondPos.X = 140;
            if (secondPos.X > 140) secondPos.X = 140;

            // Each ball gets the wall, paddle, power pool and full ball list to resolve its
            // movement against.
            foreach (Ball b in balls)
            {
                b.Update(wall,paddle,powers,balls);
            }

            foreach (Brick b in wall)
            {
                b.Update();
            }
            foreach (Power p in powers)
            {
                p.Update(paddle,balls,wall);
            }
            
        }

        /// <summary>
        /// Both copies move down bgSpeed. When one reaches 720, it jumps to 720 above the other's
        /// current position, which keeps the gap exact even with overshoot. For example, at speed
        /// 15, if the lower copy hits 725 while the other is at 5, it moves to −715.
        /// </summary>
        private void UpdateBackground()
        {
            firstPos.Y += bgSpeed;
            secondPos.Y += bgSpeed;

            if (firstPos.Y >= 720)
            {
                firstPos.Y = secondPos.Y - 720;
            }

            if (secondPos.Y >= 720)
            {
                secondPos.Y = firstPos.Y - 720;
            }
        }

        /// <summary>
        /// The first frame records the score, flags a newly reached level and saves. Later frames
        /// only wait for A or Enter, which reset the per-visit flags and return to the menu with
        /// the music restarted.
        /// </summary>
        private void UpdateHighScore(GameTime gameTime)
        {
            if (scoreProcedure)
            {
                AddNewScore(paddle.playername, paddle.score, currentLevel); 
                // currentLevel is the level being played when the game ended, or the last one
                // cleared.
                if (currentLevel > appSettings.highestLevel)
                {
                    updateLatestLevel = true;
                }

                UpdateSavedScores();
                scoreProcedure = false;
            }

            if (ButtonPressed(Buttons.A))
            {
                scoreProcedure = true;
                scoreInList = false;
                newHighScore = false;
                menuLevel = false;
                music.Reset();
                music.FadeIn();
                gameMode = GameModes.Menu;
            }

            // Enter leaves as the A button does, resetting the music and fading it back in.
            if (oldState.IsKeyUp(Keys.Enter) && state.IsKeyDown(Keys.Enter))
            {
                scoreProcedure = true;
                scoreInList = false;
                newHighScore = false;
                menuLevel = false;
                music.Reset();
                music.FadeIn();
                gameMode = GameModes.Menu;
            }

            UpdateBackground();
        }
        /// <summary>
        /// All modes draw inside one Begin/End pair; the debug text is drawn last so it lies over
        /// every screen.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            
            switch (gameMode)
            {
                case GameModes.Splash:
                    DrawSplash();
                    break;
                case GameModes.Start:
                    DrawStart();
                    break;
                case GameModes.Menu:
                    DrawMenu();
                    break;
                case GameModes.GameOver:
                    DrawGameOver();
                    break;
                case GameModes.Game:
                    DrawGame();
                    break;
                case GameModes.Pause:
                    DrawGame();
                    DrawPause();
                    break;
                case GameModes.HighScore:
                    DrawHighScore();
                    break;
            }
            spriteBatch.DrawString(smallFont, debug, Vector2.Zero, Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Rows are 20 pixels apart from y 260. The saved list holds at most five entries, so five
        /// rows put the prompt at 260 + 100 + 40 = 400. Any entry matching the just-played name,
        /// score and level is drawn red.
        /// </summary>
        private void DrawHighScore()
        {
            spriteBatch.Draw(stars, firstPos, Color.White);
            spriteBatch.Draw(stars, secondPos, Color.White);

            float YAxis = 260;


            spriteBatch.DrawString(largeFont, "HighScores", new Vector2(400, 200), Color.White);
            
      
            foreach (ScoreEntry score in scores)
            {
                Color shade = Color.White;
                if (score.name == paddle.playername && score.score == paddle.score && score.level == currentLevel)
                {
                    shade = Color.Red;
                }

                spriteBatch.DrawString(mediumFont, score.name + "   " + score.score + " (" + score.level + ")", new Vector2(400, YAxis), shade);
                
               
                YAxis += 20;
            }

            spriteBatch.DrawString(mediumFont, "Press A to return to menu.", new Vector2(400, YAxis + 40), Color.White);
            
        }

        /// <summary>
        /// The title slides each frame, the trial notice follows it, and the submenu content or
        /// item line appears only once the title has settled at 200.
        /// </summary>
        private void DrawMenu()
        {
            spriteBatch.Draw(stars, firstPos, Color.White);
            spriteBatch.Draw(stars, secondPos, Color.White);
            spriteBatch.DrawString(largeFont, "BREAK.", new Vector2(640 - largeFont.MeasureString("BREAK.").X / 2, titlePos), Color.White);

            if (Guide.IsTrialMode)
            {
            spriteBatch.DrawString(smallFont, "Purchase full version for access to all 15 levels.", new Vector2(640 - smallFont.MeasureString("Purchase full version for access to all 15 levels.").X / 2, titlePos+50), Color.Red);
            spriteBatch.DrawString(smallFont, "Press START to purchase!", new Vector2(640 - smallFont.MeasureString("Press START to purchase!").X / 2, titlePos + 70), Color.Green);
            }

            if (titlePos == 200)
            {
                if (menuCredits)
                {
                    // MeasureString on multi-line text returns the widest line's width, so this
                    // centres the block by its longest line.
                    spriteBatch.DrawString(mediumFont, "Testing: Alex Carter, Jamie Fields,\nRobin Hale-Stone, Morgan Reed, \nCasey Lane \nMusic by JewelBeats.com \nSound Effects by as3sfxr\nCommodore Font by Sam Porter www.fontmaker.example",
               new Vector2(640 - mediumFont.MeasureString("Testing: Alex Carter, Jamie Fields,\nRobin Hale-Stone, Morgan Reed, \nCasey Lane \nMusic by JewelBeats.com \nSound Effects by as3sfxr\nCommodore Font by Sam Porter www.fontmaker.example").X / 2, 380),
               Color.White);
                }
                else if (menuHelp)
                {
                    spriteBatch.Draw(help, new Vector2(130, 300), Color.White);
                }
                else
                {
                spriteBatch.DrawString(mediumFont, "Start Game    Instructions    Credits    Exit",
                                        new Vector2(640 - mediumFont.MeasureString("Start Game    Instructions    Credits    Exit").X / 2, 380),
                                        Color.White);

                    spriteBatch.Draw(underline, underlinePos, Color.White);
                    if (menuLevel)
                    {
                        spriteBatch.DrawString(mediumFont, "Level: " + selectedLevel, 
                                                new Vector2(225,422),Color.White);
                    }

                    
                    
                    // The list is kept sorted highest first, so entry 0 is the top score.
                    if (scores.Count != 0)
                    {
                        spriteBatch.DrawString(mediumFont, "High Score:   " + scores[0].name + "   " + scores[0].score + "(" + scores[0].level +")",
                                                new Vector2(640 - mediumFont.MeasureString("High Score:   " + scores[0].name + "   " + scores[0].score + "(" + scores[0].level + ")").X / 2, 560),Color.White);
                    
                    }
                }
            }
        }

        /// <summary>
        /// While startIn is set, the full-screen pixel is tinted an opaque grey of startAlpha
        /// (white fading to black). Afterwards it is black with alpha startAlpha, fading to reveal
        /// the stars and title.
        /// </summary>
        private void DrawStart()
        {
            spriteBatch.Draw(stars, firstPos, Color.White);
            spriteBatch.Draw(stars, secondPos, Color.White);
            if (startIn)
            {
                spriteBatch.Draw(px, new Rectangle(0, 0, 1280, 720), new Color(startAlpha, startAlpha, startAlpha));
            }
            else
            {
                spriteBatch.Draw(px, new Rectangle(0,0,1280,720),new Color(0,0,0,startAlpha));
            }

            spriteBatch.DrawString(largeFont, "BREAK.", new Vector2(640 - largeFont.MeasureString("BREAK.").X / 2, titlePos), Color.White);
            spriteBatch.DrawString(mediumFont, "Press Start", new Vector2(640 - mediumFont.MeasureString("Press Start").X / 2, 420), Color.White);
        }

        /// <summary>
        /// A white background with the logo centred at (640, 360) and drawn with logoAlpha.
        /// </summary>
        private void DrawSplash()
        {
           
            spriteBatch.Draw(px, new Rectangle(0, 0, 1280, 720), Color.White);
            spriteBatch.Draw(torvanex,
                new Vector2(640 - (torvanex.Width / 2), 360 - (torvanex.Height / 2)),
                new Color(255, 255, 255, logoAlpha));
        }

        /// <summary>
        /// The game is drawn underneath only until the overlay is fully opaque. The message is
        /// drawn here with its current grey level on top of the overlay.
        /// </summary>
        private void DrawGameOver()
        {
            if (overlayAlpha < 255)
            {
                DrawGame();
            }
            spriteBatch.Draw(px, new Rectangle(0, 0, 1280, 720), new Color(0, 0, 0, overlayAlpha));
            spriteBatch.DrawString(largeFont, screenMessage, new Vector2(640 - largeFont.MeasureString(screenMessage).X / 2, 360), new Color(messageColor, messageColor, messageColor));
            
        }

        /// <summary>
        /// A mostly opaque (alpha 220) black overlay over the game frame, with "PAUSED" centred on
        /// the screen.
        /// </summary>
        private void DrawPause()
        {
            spriteBatch.Draw(px, new Rectangle(0, 0, 1280, 720), new Color(0, 0, 0, 220));
            spriteBatch.DrawString(largeFont, "PAUSED", new Vector2(640 - largeFont.MeasureString("PAUSED").X / 2, 360), Color.White);
        }

        /// <summary>
        /// The draw order sets layering: stars, frame, bricks, powers, balls, paddle, message, then
        /// the HUD on top. The HUD centres the lives at x 320, the score at 640 and the multiplier
        /// at 960, each with a small label 15 pixels above its value.
        /// </summary>
        private void DrawGame()
        {
            spriteBatch.Draw(stars, firstPos, Color.White);
            spriteBatch.Draw(stars, secondPos, Color.White);
            spriteBatch.Draw(frame, Vector2.Zero, Color.White);


            foreach (Brick b in wall)
            {
                b.Draw(spriteBatch);
            }
            foreach (Power p in powers) p.Draw(spriteBatch);

            foreach (Ball b in balls) b.Draw(spriteBatch);

            paddle.Draw(spriteBatch);

            DrawScreenMessage();
            string lifeStr = "x" + paddle.lives;
            spriteBatch.DrawString(mediumFont, paddle.multi + "x", new Vector2(960 - (mediumFont.MeasureString(paddle.multi + "x").X / 2), 80), Color.White);
            spriteBatch.DrawString(smallFont, "Multi", new Vector2(960 - (smallFont.MeasureString("Multi").X / 2), 65), Color.White);

            spriteBatch.DrawString(largeFont, paddle.score.ToString(), new Vector2(640 - (largeFont.MeasureString(paddle.score.ToString()).X / 2), 65), Color.White);

            spriteBatch.DrawString(mediumFont, lifeStr, new Vector2(320 - (mediumFont.MeasureString(lifeStr).X / 2), 80), Color.White);
            spriteBatch.DrawString(smallFont, "Lives", new Vector2(320 - (smallFont.MeasureString("Lives").X / 2), 65), Color.White);

            
        }

        private void DrawScreenMessage()
        {
            if (messageVisible)
            {
                spriteBatch.DrawString(largeFont, screenMessage, new Vector2(640 - largeFont.MeasureString(screenMessage).X / 2, 360),
                new Color(messageColor, messageColor, messageColor));
            }
        }
       
        /// <summary>
        /// Each stored string splits on '=' into name, score and level. The list is sorted by score
        /// ascending and then reversed to put the highest first; List.Sort is not stable, so the
        /// order of equal scores is not fixed.
        /// </summary>
        private List<ScoreEntry> SortHighScores()
        {
            List<ScoreEntry> temp = new List<ScoreEntry>();
            foreach (string s in appSettings.highscores)
            {
                string[] properties = s.Split('=');
                temp.Add(new ScoreEntry(properties[0], Int32.Parse(properties[1]), Int32.Parse(properties[2])));
            }
            temp.Sort((p1, p2) => p1.score.CompareTo(p2.score));
            temp.Reverse();
            return temp;
        }

        /// <summary>
        /// scoreInList is set when the score beats the lowest current entry and newHighScore when
        /// it beats the top; both need a strictly greater score, and an empty list sets neither.
        /// The entry is always added and the list is re-sorted highest first.
        /// </summary>
        private void AddNewScore(string name, int score, int level)
        {
            if (scores.Count != 0)
            {
                if (score > scores[scores.Count - 1].score)
                {
                    scoreInList = true;
                }

                if (score > scores[0].score)
                {
                    newHighScore = true;
                }
            }

            scores.Add(new ScoreEntry(name, score, level));
            scores.Sort((p1, p2) => p1.score.CompareTo(p2.score));
            scores.Reverse();
        }

        /// <summary>
        /// Writes at most five entries: count runs 0 to 4, and the check breaks on the sixth. It
        /// then raises the unlocked level if UpdateHighScore flagged it and saves. Finally it
        /// re-parses the list, so the in-memory scores are trimmed to the same five.
        /// </summary>
        private void UpdateSavedScores()
        {
            appSettings.Clear();
            int count = 0;
            foreach (ScoreEntry s in scores)
            {
                if (count > 4)
                {
                    break;
                }
                string store = "";
                store += s.name + "=";
                store += s.score + "=";
                store += s.level;
                appSettings.highscores.Add(store);
                count += 1;
                
            }
           
                if (updateLatestLevel)
                {
                    appSettings.highestLevel = currentLevel;

                    System.Console.WriteLine("New highest level available is: "+currentLevel);
                }

          
            updateLatestLevel = false;
            appSettings.Save();
            scores = SortHighScores();
        }
    }
}
