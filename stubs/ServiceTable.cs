// Stand-in for the services that the Windows service control manager knows: they are the lines of
// a tab-separated table file, whose path is the environment variable SERVICE_TABLE, else
// services.tsv in the working directory. Each line holds key name, display name, start mode (Auto,
// Manual, Disabled, Boot or System), status (Stopped, Running or Paused), can stop and can pause
// and continue (true or false). Every call reads the file afresh and every change writes it back.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.ServiceProcess
{
    internal static class ServiceTable
    {
        public const int DisplayName = 1, StartMode = 2, Status = 3, CanStop = 4, CanPauseAndContinue = 5;

        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("SERVICE_TABLE") ?? "services.tsv"; }
        }

        public static List<string[]> Read()
        {
            List<string[]> rows = new List<string[]>();
            foreach (string line in File.ReadAllLines(FilePath))
            {
                if (line.Trim() != "")
                    rows.Add(line.Split('\t'));
            }
            return rows;
        }

        public static void Write(List<string[]> rows)
        {
            List<string> lines = new List<string>();
            foreach (string[] row in rows)
                lines.Add(string.Join("\t", row));
            File.WriteAllLines(FilePath, lines.ToArray());
        }

        /// <summary>
        /// The row of the service with this key name, matched ignoring case; null when there is none.
        /// </summary>
        public static string[] Find(List<string[]> rows, string keyName)
        {
            foreach (string[] row in rows)
            {
                if (string.Equals(row[0], keyName, StringComparison.OrdinalIgnoreCase))
                    return row;
            }
            return null;
        }
    }
}
