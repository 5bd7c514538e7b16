/*
 * Drives one real Bounce.Game through reflection for every test class in the "game" collection,
 * which xUnit builds once and shares, so each test inherits the state the last one left. The
 * constructor takes any saved appsettings.xml out of isolated storage before the game starts.
 * Field, Get, Set and Call reach private members by name. Frame feeds held keys to MonoGame's
 * keyboard and runs Game.Update, while Pad calls one mode's update method directly with a chosen
 * pad change.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bounce.Tests
{
    /// <summary>
    /// One real Bounce.Game, started for one frame and then driven through its own Update with
    /// 16 ms frames. The saved settings are put back as they were when the tests end.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        const string SettingsFile = "appsettings.xml";
        /// <summary>
        /// Bytes of the settings file found at start, or null when there was none, in which case
        /// Dispose leaves no file behind.
        /// </summary>
        readonly byte[] savedSettings;

        public readonly Game Game;
        public readonly string FirstMode;

        public GameFixture()
        {
            IsolatedStorageFile store = AppSettings.GetMachineStoreAsAppropriateForCurrentPlatform();
            if (store.FileExists(SettingsFile))
            {
                using (var stream = store.OpenFile(SettingsFile, System.IO.FileMode.Open))
                using (var copy = new System.IO.MemoryStream())
                {
                    stream.CopyTo(copy);
                    savedSettings = copy.ToArray();
                }
                // Once it is deleted, the Game built next finds no settings file.
                store.DeleteFile(SettingsFile);
            }
            Game = new Game();
            // One frame runs the game's start-up, and the mode it leaves is kept in FirstMode
            // before any test can change it.
            Game.RunOneFrame();
            FirstMode = Get("gameMode").ToString();
        }

        public void Dispose()
        {
            IsolatedStorageFile store = AppSettings.GetMachineStoreAsAppropriateForCurrentPlatform();
            if (store.FileExists(SettingsFile)) store.DeleteFile(SettingsFile);
            if (savedSettings != null)
                using (var stream = store.CreateFile(SettingsFile)) stream.Write(savedSettings);
        }

        public static FieldInfo Field(Type type, string name)
        {
            // Walks up the base types because GetField does not return private fields declared on
            // a base class, such as _shouldExit on MonoGame's Game; the first match by name wins.
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null) return field;
            }
            throw new MissingFieldException(name);
        }

        public static object Get(object owner, string name) => Field(owner.GetType(), name).GetValue(owner);
        public static void Set(object owner, string name, object value) => Field(owner.GetType(), name).SetValue(owner, value);

        public object Get(string name) => Get(Game, name);
        public T Get<T>(string name) => (T)Get(Game, name);
        public void Set(string name, object value) => Set(Game, name, value);

        public object Call(string name, params object[] args) =>
            typeof(Game).GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Game, args);

        public string Mode => Get("gameMode").ToString();

        public void SetMode(string mode) => Set("gameMode", Enum.Parse(Field(typeof(Game), "gameMode").FieldType, mode));

        public static GameTime Time => new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

        /// <summary>One frame of the game with these keys held.</summary>
        public void Frame(params Keys[] keys)
        {
            // MonoGame's non-public Keyboard.SetKeys replaces the whole held set, so Frame() with
            // no keys releases every key, which tests use between two presses.
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { keys.ToList() });
            Call("Update", Time);
        }

        /// <summary>Frames until the condition holds; false when it does not within the limit.</summary>
        public bool FramesUntil(Func<bool> done, int limit = 1000)
        {
            // The condition is checked before each frame, so no frame runs when it already holds,
            // and at most limit frames run.
            for (int i = 0; i < limit && !done(); i++) Frame();
            return done();
        }

        /// <summary>Runs one mode's update with the pad going from all released to this state.</summary>
        public void Pad(string update, GamePadState now)
        {
            // The previous state is all released and the current one is now, so the update sees
            // the change from nothing to this state.
            Set("oldPadState", default(GamePadState));
            Set("padState", now);
            MethodInfo method = typeof(Game).GetMethod(update, BindingFlags.Instance | BindingFlags.NonPublic);
            // Time is passed only when the method declares a parameter.
            method.Invoke(Game, method.GetParameters().Length == 0 ? new object[0] : new object[] { Time });
        }

        public static GamePadState Press(params Buttons[] buttons) => new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
        public static GamePadState Stick(float x, float y) => new GamePadState(new Vector2(x, y), Vector2.Zero, 0, 0, new Buttons[0]);

        /// <summary>The menu as it first opens.</summary>
        public void OpenMenu()
        {
            SetMode("Menu");
            Set("menuLevel", false);
            Set("menuHelp", false);
            Set("menuCredits", false);
            Set("menuSelected", 0);
            Frame();
        }

        /// <summary>Starts a game at this zone and plays until the zone is built and the warp is over.</summary>
        public void PlayZone(int zone)
        {
            Frame();
            // Any zone still being placed is finished by calling Levels.Update directly, before
            // StartNewGame begins the new one.
            Levels levels = Get<Levels>("levels");
            while (levels.loading) levels.Update(Get<Brick[,]>("wall"));
            Call("StartNewGame", zone);
            Frame();
            Assert.True(FramesUntil(() => !levels.loading && !Get<bool>("warping") && !Get<bool>("warpBegin")));
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
