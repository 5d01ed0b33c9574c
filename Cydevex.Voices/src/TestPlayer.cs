/*
 * Plays audio through a shared-mode WASAPI output for testing, either from a WaveStream or from
 * raw bytes in the format given to the constructor. Each Play discards the previous player and
 * stream, creates a new output, takes over the new stream and starts it, and Stop tears both down.
 * A private lock serializes these steps, so Play and Stop called from different threads do not
 * interleave.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Serilog;
using Cydevex.JukeDoX;
using System;
using System.IO;

namespace Cydevex.Voices
{
    public class TestPlayer
    {
        private readonly WaveFormat waveFormat;
        private IWavePlayer player;
        private WaveStream stream;
        private readonly object thislock = new object();

        public TestPlayer(WaveFormat waveFormat)
        {
            this.waveFormat = waveFormat;
        }

        public void Play(WaveStream ws)
        {
            try
            {
                lock (thislock)
                {
                    ClosePlayer();
                    player = CreatePlayer();
                    player.Stop();
                    CloseStream();
                    var waveProvider = LoadWave(ws);
                    player.Init(waveProvider);
                    player.Play();
                }
            }
            catch(Exception e)
            {
                // Failures are logged with the caller's location and then swallowed, so the caller
                // gets no sign that playback did not start.
                Log.Logger.Here().Error(e, "テスト再生エラー");
            }
        }

        public void Stop()
        {
            lock (thislock)
            {
                ClosePlayer();
                CloseStream();
            }
        }

        /// <summary>
        /// The bytes are read as headerless samples in the constructor's WaveFormat, and nothing
        /// checks that they match it.
        /// </summary>
        public void Play(byte[] data)
        {
            var rs = new RawSourceWaveStream(new MemoryStream(data), waveFormat);
            Play(rs);
        }

        private void ClosePlayer()
        {
            if (player != null)
            {
                player.Stop();
                player.Dispose();
                player = null;
            }
        }

        private void CloseStream()
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }

        private IWavePlayer CreatePlayer()
        {
            return new WasapiOut(AudioClientShareMode.Shared, 250);
        }

        private IWaveProvider LoadWave(WaveStream ws)
        {
            // From here on the stream belongs to the player: the next Play or Stop disposes it, so
            // callers must not reuse it after passing it in.
            CloseStream();
            stream = ws;
            // Rewinding lets a stream that has already been read play again from the start.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }
    }
}
