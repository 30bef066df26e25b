/*
 * Decodes MP3 bytes with NLayer into one float buffer and copies it into a new uncompressed
 * AudioClip. The clip length counts samples per channel, so 88200 stereo samples make 44100
 * frames.
 */
using System.IO;
using NLayer;
using UnityEngine;

public static class NAudioPlayer
{
    public static AudioClip FromMp3Data(byte[] data)
    {
        using (MpegFile mpegFile = new MpegFile(new MemoryStream(data)))
        {
            float[] samples = new float[mpegFile.Length / sizeof(float)];
            mpegFile.ReadSamples(samples, 0, samples.Length);

            AudioClip audioClip = AudioClip.Create("mp3", samples.Length / mpegFile.Channels, mpegFile.Channels, mpegFile.SampleRate, false);
            audioClip.SetData(samples, 0);
            return audioClip;
        }
    }
}
