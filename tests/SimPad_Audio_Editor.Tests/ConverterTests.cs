using System;
using System.IO;
using NAudio.Wave;
using Xunit;

namespace SimPad_Audio_Editor.Tests
{
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own random folder, and Dispose deletes it with its files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ConverterTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RawBecomesWavWithTheSameSamples()
        {
            // 3200 bytes is 0.1 s of 16-bit mono at 16,000 Hz, which takes 32,000 bytes per
            // second.
            byte[] samples = new byte[3200];
            new Random(1).NextBytes(samples);
            string raw = Path.Combine(folder, "breath.raw");
            string wav = Path.Combine(folder, "breath.wav");
            File.WriteAllBytes(raw, samples);

            Converter.convertFile(raw, wav);

            using (WaveFileReader reader = new WaveFileReader(wav))
            {
                Assert.Equal(new WaveFormat(16000, 16, 1), reader.WaveFormat);
                // Two spare bytes let the read show that the file holds nothing beyond the
                // samples.
                byte[] read = new byte[samples.Length + 2];
                Assert.Equal(samples.Length, reader.Read(read, 0, read.Length));
                Assert.Equal(samples, read[..samples.Length]);
            }
        }

        [Fact]
        public void StereoWavAt44100BecomesMonoRawAt16000()
        {
            string wav = Path.Combine(folder, "voice.wav");
            string raw = Path.Combine(folder, "voice.raw");
            // One second of a 440 Hz tone
            using (WaveFileWriter writer = new WaveFileWriter(wav, new WaveFormat(44100, 16, 2)))
            {
                for (int i = 0; i < 44100; i++)
                {
                    short sample = (short)(10000 * Math.Sin(2 * Math.PI * 440 * i / 44100));
                    // Each frame writes left then right, and dividing by 32768 keeps the peak near
                    // 10,000 once stored as 16-bit.
                    writer.WriteSample(sample / 32768f);
                    writer.WriteSample(sample / 32768f);
                }
            }

            Converter.convertFile(wav, raw);

            // One second of 16-bit mono at 16,000 Hz, give or take the resampler's edges
            Assert.InRange(new FileInfo(raw).Length, 31800, 32200);
            byte[] bytes = File.ReadAllBytes(raw);
            short peak = 0;
            // Stopping at i + 1 skips a trailing odd byte.
            for (int i = 0; i + 1 < bytes.Length; i += 2)
            {
                peak = Math.Max(peak, BitConverter.ToInt16(bytes, i));
            }
            // Both channels at the same level mix down to that level
            Assert.InRange(peak, 9000, 11000);
        }

        [Fact]
        public void WavThatIsNoWaveFileThrows()
        {
            string wav = Path.Combine(folder, "broken.wav");
            File.WriteAllText(wav, "not a wave file");

            Assert.ThrowsAny<Exception>(() => Converter.convertFile(wav, Path.Combine(folder, "broken.raw")));
        }
    }
}
