using System;
using System.Collections.Generic;
using System.IO;

namespace NavisworksShipWeightPlugin
{
    /// <summary>
    /// The settings that LoaderXML writes to the .swgr file. Those not given keep the defaults that
    /// the generator falls back to.
    /// </summary>
    internal static class Global
    {
        public static string Server = "";
        public static string Database = "";
        public static string Project = "";
        public static string User = "";
        public static string DatabasePrefix = "";
        public static double CGRadius = 50;
        public static double CGAlpha = 100;
        public static bool FilterEnabled = false;
        public static string Filter = "";
        public static bool PhaseCodeFilterEnabled = false;
        /// <summary>
        /// The project's code types; PhaseCode picks the one that holds the phase.
        /// </summary>
        public static List<string> CodeNames = new List<string>();
        public static int PhaseCode = 0;
        public static bool AutomaticColoringByWeight = false;
        public static bool DisplayExtensions = true;
        public static bool CGSizeByWeight = false;
        public static double MinItemWeight = 0;
        public static double MaxItemWeight = 16000;
        public static double WeightOfShip = 30000;
        public static double LengthOfShip = 100;
        /// <summary>
        /// In millimetres; the settings file has it in metres.
        /// </summary>
        public static double MinRadius = 100;
        public static bool FilterBySystemID = false;
        public static string SystemID = "";
        public static bool ValidLogFile = false;
        public static string LogFile = "";
        public static string File = "";
        public static string NavisworksFile = "";

        /// <summary>
        /// Appends what the reader holds to the log file, and closes the reader.
        /// </summary>
        public static void AppendLog(StreamReader reader)
        {
            System.IO.File.AppendAllText(LogFile, reader.ReadToEnd());
            reader.Close();
        }

        /// <summary>
        /// Appends the text to the log file as one line.
        /// </summary>
        public static void AppendLog(string text)
        {
            System.IO.File.AppendAllText(LogFile, text + Environment.NewLine);
        }
    }
}
