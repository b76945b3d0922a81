/*
 * Plays named sounds through NAudio: Load and Unload keep a name-to-file-path map, and Start opens
 * the mapped file and plays it. Only one reader stream and one output device are held at a time.
 * Each Start, Unload and ClearLinks first releases the current pair through DisposeWave, so
 * starting a sound cuts off any sound still playing. Stop only halts output and keeps the stream
 * and device until the next release.
 */
using Base;
using NAudio.Wave;
using System;
using System.Collections.Generic;

namespace VisualizationDebug.NAudioMy
{
    internal class SoundNAudio : TSound
    {
        private WaveStream stream = null;
        private IWavePlayer _output = null;
        private string FileName = null;
        /// <summary>
        /// Keyed by sound name. Load keeps the first path given for a name, so repeated loads of
        /// the same name are ignored.
        /// </summary>
        private readonly Dictionary<string, string> sounds = new Dictionary<string, string>();

        public SoundNAudio()
        {
        }

        protected override void Load(String soundName, String fileName)
        {
            if (!sounds.ContainsKey(soundName))
            {
                sounds.Add(soundName, fileName);
            }
        }

        protected override void Unload(String soundName)
        {
            if (sounds.ContainsKey(soundName))
            {
                sounds.Remove(soundName);
            }
            // Releases the current playback even if it belongs to a different sound name.
            DisposeWave();
        }

        protected override void Start(String soundName)
        {
            // The dictionary indexer throws KeyNotFoundException if the name was never loaded. In
            // that case the previous playback is left untouched.
            FileName = sounds[soundName];
            DisposeWave();
            stream = CreateInputStream(FileName);
            _output = new WaveOut();
            _output.Init(stream);
            _output.Play();
        }

        protected override void Stop(String soundName)
        {
            if (_output != null)
                _output.Stop();
        }

        /// <summary>
        /// The extension test is case-sensitive, so ".WAV" or ".MP3" fall through to the exception.
        /// </summary>
        private WaveStream CreateInputStream(string fileName)
        {
            WaveStream reader;
            if (fileName.EndsWith(".wav"))
            {
                WaveStream readerStream = new WaveFileReader(fileName);
                // WAV data that is neither PCM nor float is converted to PCM. It is then wrapped
                // so that reads and seeks stay aligned to whole sample blocks.
                if (readerStream.WaveFormat.Encoding != WaveFormatEncoding.Pcm && readerStream.WaveFormat.Encoding != WaveFormatEncoding.IeeeFloat)
                {
                    readerStream = WaveFormatConversionStream.CreatePcmStream(readerStream);
                    readerStream =  new BlockAlignReductionStream(readerStream);
                }
                reader = readerStream;
            }
            else if (fileName.EndsWith(".mp3"))
            {
                WaveStream readerStream = new Mp3FileReader(fileName);
                // WaveChannel32 presents the MP3 data as 32-bit float samples.
                reader =  new WaveChannel32(readerStream); 
            }
            else
            {
                throw new InvalidOperationException("Unsupported extension");
            }
            return reader;
        }

        private void DisposeWave()
        {
            if (_output != null)
            {
                if (_output.PlaybackState == PlaybackState.Playing)
                    _output.Stop();
                // The output is disposed before the stream it reads from.
                _output.Dispose();
                _output = null;
            }
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }

        public override void ClearLinks()
        {
            base.ClearLinks();
            DisposeWave();
        }
    }
}
