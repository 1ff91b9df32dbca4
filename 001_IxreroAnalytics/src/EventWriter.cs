/*
 * Buffers analytics events one JSON object per line in a working file, current.json. When that
 * file grows too large, holds too many events or ages past ten seconds, it is moved into the
 * output directory under the next number. Initilize must run before WriteToDisk so that a writer
 * exists, Update drives the age check, and Close moves out whatever remains.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;
using Ixrero.Analytics.Debugger;
using Ixrero.Analytics.Platform;

namespace Ixrero.Analytics
{
    // @cond DOXYGEN_SKIP
    internal class EventWriter
    {
        const int MaxEventsPerFile = 1024;
        const int MaxFileSize = 1024 * 128;// 128kb
        const double MaxFileAge = 10;// 10 seconds

        string m_processingDir;
        string m_outputDir;

        public EventWriter(string processingDirectory, string outputDirectory)
        {
            m_processingDir = processingDirectory;
            m_outputDir = outputDirectory;

            Directory.CreateDirectory(m_processingDir);
            Directory.CreateDirectory(m_outputDir);
        }

        /// <summary>
        /// Stays -1 until Initilize scans the output directory once, and afterwards holds the
        /// number the next moved file will get.
        /// </summary>
        int m_outputFileCounter = -1;
        public void Initilize()
        {
            // Find last output file
            if(m_outputFileCounter == -1)
            {
                // If 3.json and 7.json are present, the largest match is 7 and the counter becomes
                // 8; if no numbered files exist, it goes from -1 to 0.
                var files = Directory.GetFiles(m_outputDir);
                System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(@"(\d+).json");
                foreach(var f in files)
                {
                    var match = rgx.Match(f);
                    if(match.Success)
                    {
                        var fileNumberText = match.Groups[1].Captures[0].Value;
                        int fileNumber;
                        if(int.TryParse(fileNumberText, out fileNumber))
                        {
                            m_outputFileCounter = Math.Max(m_outputFileCounter, fileNumber);
                        }
                    }
                }
                m_outputFileCounter++;
            }

            // The swap first moves any non-empty current.json left from an earlier run into the
            // output directory, then opens a fresh writer.
            SwapOutputFile();
        }

        public void Update()
        {
            CheckFileAge();
        }

        public void Close()
        {
            CloseCurrentFile();
        }

        public void WriteToDisk(string json)
        {
            // Because the newline is "\n", a 100-character line costs 101 bytes.
            int bytesToWrite = json.Length + m_streamWriter.NewLine.Length; // actual bytes for ascii, not a safe guess for other text encodings
            CheckCanWrite(bytesToWrite);
            m_streamWriter.WriteLine(json);
            m_eventCounter++;
        }

        string GetNextOutputFilename()
        {
            // Post-increment: a counter of 8 yields 8.json and leaves 9 for the next call.
            int outputCount = m_outputFileCounter++;
            string outputFilename = string.Format("{0}.json", outputCount);
            return Path.Combine(m_outputDir, outputFilename);
        }

        string GetCurrentFilename()
        {
            return Path.Combine(m_processingDir, "current.json");
        }

        StreamWriter m_streamWriter = null;
        DateTime m_outputFileCreated;
        int m_eventCounter = 0;

        void OpenCurrentFile()
        {
            // Opened for append in ASCII with AutoFlush, so BaseStream.Position equals the bytes
            // on disk, which CheckCanWrite relies on.
            m_streamWriter = new StreamWriter(GetCurrentFilename(), true, System.Text.Encoding.ASCII);
            m_streamWriter.NewLine = "\n";
            m_streamWriter.AutoFlush = true;
            m_eventCounter = 0;
            m_outputFileCreated = DateTime.UtcNow;
        }

        void CloseCurrentFile()
        {
            if (m_streamWriter != null)
            {
                m_streamWriter.Flush();
                m_streamWriter.Close();
                m_streamWriter.Dispose();
                m_streamWriter = null;
            }

            // rename current file to output filename
            var processingFile = GetCurrentFilename();
            FileInfo fileInfo = new FileInfo(processingFile);
            // An empty current.json is left in place and reused by the next append, so no empty
            // numbered files appear.
            if (fileInfo.Exists && fileInfo.Length > 0)
            {
                File.Move(processingFile, GetNextOutputFilename());
            }
        }

        void SwapOutputFile()
        {
            CloseCurrentFile();
            OpenCurrentFile();
        }

        void CheckFileAge()
        {
            var age = DateTime.UtcNow - m_outputFileCreated;
            if(age.TotalSeconds < MaxFileAge){
                return;
            }

            if(m_eventCounter == 0)
            {
                // don't create a bunch of files with no events
                m_outputFileCreated = DateTime.UtcNow;
                return;
            }

            SwapOutputFile();
        }

        void CheckCanWrite(int bytesToWrite)
        {
            // After Close, the first write opens a new file and returns without the size check.
            if (m_streamWriter == null)
            {
                OpenCurrentFile();
                return;
            }

            // A single line over 131072 bytes can never fit in a file, so it is rejected instead
            // of rotated.
            if (bytesToWrite > MaxFileSize)
            {
                throw new System.Exception("Event is too large to send");
            }

            // A swap happens when the line would bring the file to 131072 bytes or more, or when
            // 1024 events are already in it. For example, at position 130000 a 2000-byte line
            // gives 132000 and forces a new file first.
            if (m_streamWriter.BaseStream.Position + bytesToWrite < MaxFileSize)
            {
                if (m_eventCounter < MaxEventsPerFile)
                {
                    return;
                }
            }

            SwapOutputFile();
        }
    }
    // @endcond

}
