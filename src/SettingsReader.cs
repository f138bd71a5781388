/*
 * Loads key=value pairs from Data/Settings.txt into a dictionary on one shared reader and returns
 * values as strings, floats or ints. Each getter falls back to a fixed value when a name is absent
 * or cannot be parsed. It can also read any text file into a list of lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;

namespace MIRELIX
{
    public class SettingsReader
    {
        private static readonly SettingsReader instance = new SettingsReader();

        static SettingsReader()
        {

        }

        private SettingsReader()
        {

        }

        public static SettingsReader Instance
        {
            get { return instance; }
        }

        private Dictionary<string, string> Settings = new Dictionary<string, string>();

        public void LoadSettingsFile()
        {
            using StreamReader readfile = new StreamReader("Data/Settings.txt");
            string line;
            while ((line = readfile.ReadLine()) != null)
            {
                // Lines without '=' are skipped, and only the text between the first and second
                // '=' becomes the value: "a = b = c" stores "b" under "a".
                string[] pairs = line.Split('=');
                if (pairs.Length < 2)
                    continue;

                string setting = pairs[0].Trim();
                string value = pairs[1].Trim();
                // A repeated name makes Dictionary.Add throw, which ends the load.
                Settings.Add(setting, value);
            }
            readfile.Close();
        }
        public string GetStringValue(string SettingName)
        {
            try
            {
                return Settings[SettingName];
            }
            catch (Exception)
            {
                return "Not found.";
            }
        }

        public float GetFloatValue(string SettingName)
        {
            try
            {
                return (float)double.Parse(Settings[SettingName]);
            }
            catch (Exception)
            {
                return -99;
            }
        }
        public int GetIntValue(string SettingName)
        {
            try
            {
                // Parsing as a double and then casting truncates toward zero: "3.7" gives 3 and
                // "-2.5" gives -2; failures give -99.
                return (int)double.Parse(Settings[SettingName]);
            }
            catch (Exception)
            {
                return -99;
            }
        }

        public ArrayList LoadFromTextFile(string filename)
        {
            ArrayList lines = new ArrayList();
            StreamReader readfile = new StreamReader(filename);
            string line;
            while ((line = readfile.ReadLine()) != null)
            {
                lines.Add(line);
            }

            readfile.Close();
            return lines;
        }

    }
}
