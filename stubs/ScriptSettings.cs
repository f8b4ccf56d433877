// Stand-in for ScriptHookVDotNet 3's ScriptSettings: reads and writes an ini file of [sections]
// and key=value lines; enums are kept by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GTA
{
    public class ScriptSettings
    {
        readonly string FileName;
        readonly Dictionary<string, Dictionary<string, string>> Sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        ScriptSettings(string fileName)
        {
            FileName = fileName;
        }
        // A missing file loads as an empty one, which Save creates
        public static ScriptSettings Load(string filename)
        {
            ScriptSettings settings = new ScriptSettings(filename);
            string section = "";
            foreach (string line in File.Exists(filename) ? File.ReadAllLines(filename) : new string[0])
            {
                string text = line.Trim();
                int equals = text.IndexOf('=');
                if (text.StartsWith("[") && text.EndsWith("]"))
                    section = text.Substring(1, text.Length - 2);
                else if (equals > 0 && !text.StartsWith(";"))
                    settings.SetValue(section, text.Substring(0, equals).Trim(), text.Substring(equals + 1).Trim());
            }
            return settings;
        }
        public T GetValue<T>(string section, string name, T defaultvalue)
        {
            if (!Sections.TryGetValue(section, out var values) || !values.TryGetValue(name, out string value))
                return defaultvalue;
            try
            {
                return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), value, true) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultvalue;
            }
        }
        public void SetValue<T>(string section, string name, T value)
        {
            if (!Sections.ContainsKey(section))
                Sections[section] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Sections[section][name] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        public bool Save()
        {
            File.WriteAllLines(FileName, Sections.SelectMany(section => new[] { "[" + section.Key + "]" }
                .Concat(section.Value.Select(value => value.Key + "=" + value.Value)).Concat(new[] { "" })));
            // A failed write throws here instead of making Save return false, as
            // ScriptHookVDotNet's Save does.
            return true;
        }
    }
}
