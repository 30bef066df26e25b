// Stand-in for NReco.VideoConverter, not served here: it runs Debian's ffmpeg.
using System;
using System.Diagnostics;
using System.IO;

namespace NReco.VideoConverter
{
    public class FFMpegConverter
    {
        public void GetVideoThumbnail(string inputFile, string outputJpegFile)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("ffmpeg")
            {
                Arguments = "-nostdin -y -loglevel error -i " + Quote(inputFile) + " -frames:v 1 -f image2 " + Quote(outputJpegFile),
                UseShellExecute = false,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(startInfo))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("ffmpeg failed on " + inputFile + ": " + error.Trim());
            }
        }

        static string Quote(string path)
        {
            return "\"" + path.Replace('\\', Path.DirectorySeparatorChar) + "\"";
        }
    }
}
