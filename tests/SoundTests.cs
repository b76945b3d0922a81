/*
 * Tests SoundNAudio through the controller events that TSound subscribes. Private fields are read
 * by reflection to see the current player, stream and loaded names. The constructor writes a
 * one-second silent WAV to a unique temp file, and Dispose unlinks the sound and deletes that
 * file. The working directory is set to the test binaries' folder so that relative Resources paths
 * resolve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Base.Controller;
using Base.Controller.Events;
using NAudio.Wave;
using VisualizationDebug.NAudioMy;
using Xunit;

namespace Tests
{
    public class SoundTests : IDisposable
    {
        readonly TController c = new TController();
        readonly SoundNAudio sound = new SoundNAudio();
        // The game's sounds last 0.1 s, less than one of WaveOut's two buffers, so NAudio reports
        // them Stopped at once; a 1 s file stays Playing on the stand-in device until stopped.
        readonly string longFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");

        public SoundTests()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // At 22050 samples a second, 16-bit mono uses 44100 bytes per second, so 44100 zero
            // bytes make exactly one second of silence.
            using (var writer = new WaveFileWriter(longFile, new WaveFormat(22050, 16, 1))) writer.Write(new byte[44100], 0, 44100);
        }

        public void Dispose()
        {
            sound.ClearLinks();
            File.Delete(longFile);
        }

        T Field<T>(string name)
        {
            // If the field does not exist, GetField returns null and this line throws
            // NullReferenceException, so renaming a private field of SoundNAudio fails these
            // tests.
            return (T)typeof(SoundNAudio).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sound);
        }

        void Load(string name, string file)
        {
            c.StartEvent("SoundLoad", this, SoundLinkEventArgs.Link(name, file));
        }

        void Start(string name)
        {
            c.StartEvent("SoundStart", this, MessageEventArgs.Msg(name));
        }

        [Fact]
        public void AStartPlaysItsFileAndTheNextStartReplacesIt()
        {
            sound.SetEvents(c);
            Load("music", longFile);
            Load("click", "Resources/button.wav");
            Start("music");
            IWavePlayer first = Field<IWavePlayer>("_output");
            Assert.Equal(PlaybackState.Playing, first.PlaybackState);
            // A new Start stops the playing output and makes a new one. By the time Start returns,
            // the click's stream has been read to its end.
            Start("click");
            Assert.Equal(PlaybackState.Stopped, first.PlaybackState);
            Assert.NotSame(first, Field<IWavePlayer>("_output"));
            WaveStream reader = Field<WaveStream>("stream");
            Assert.Equal(4410, reader.Length);
            Assert.Equal(reader.Length, reader.Position);
        }

        [Fact]
        public void AnUnloadedNameOrAMissingFileDoesNotStart()
        {
            sound.SetEvents(c);
            Load("music", longFile);
            Start("music");
            IWavePlayer playing = Field<IWavePlayer>("_output");
            // Unloading the playing name stops its output, and starting it again throws
            // KeyNotFoundException. A name linked to a missing file throws FileNotFoundException
            // only when started, and leaves no output.
            c.StartEvent("SoundUnload", this, MessageEventArgs.Msg("music"));
            Assert.Equal(PlaybackState.Stopped, playing.PlaybackState);
            Assert.Throws<KeyNotFoundException>(() => Start("music"));
            Load("lost", "Resources/lost.wav");
            Assert.Throws<FileNotFoundException>(() => Start("lost"));
            Assert.Null(Field<IWavePlayer>("_output"));
        }

        [Fact]
        public void ALevelLoadsItsSoundsAndUnloadsThemWhenLeft()
        {
            var game = new GameHarness();
            sound.SetEvents(game.Controller);
            // The dictionary is held by reference, so later asserts see the menu's one sound, the
            // level's five after the click at 525,215, and the menu's one again after Escape and
            // the click at 525,465.
            var sounds = Field<Dictionary<string, string>>("sounds");
            game.ToMenu();
            Assert.Equal(new[] { "WTSoundButtonPressed" }, sounds.Keys);
            game.Click(525, 215);
            Assert.Equal("Resources/button.wav", Field<string>("FileName"));
            Assert.Equal(new[] { "WTBlockSwitchChangedSound", "WTRocketEnd", "WTRocketStart", "WTSoundButtonPressed", "WTWallBoom" }, sounds.Keys.OrderBy(s => s));
            game.Press(Keys.Escape);
            game.Click(525, 465);
            Assert.Equal(new[] { "WTSoundButtonPressed" }, sounds.Keys);
        }
    }
}
