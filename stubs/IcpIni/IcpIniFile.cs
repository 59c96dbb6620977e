// Stand-in for the IcpIni library (IcpIniFile, a wrapper of the Windows call WritePrivateProfileString),
// written from this project's callers only. It hands the INI file on to the ini-parser-netstandard package.
using System;
using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

namespace IcpIni
{
    /// <summary>
    /// Writes keys of INI files as the Windows profile call does.
    /// </summary>
    public static class IcpIniFile
    {
        /// <summary>
        /// Writes key=value under [section] of the file, replacing the key's value or adding it,
        /// and creates the file where it is missing. Returns false where the file's folder doesn't exist.
        /// </summary>
        public static bool WritePrivateProfileString(string section, string key, string value, string fileName)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!Directory.Exists(folder))
            {
                return false;
            }
            FileIniDataParser parser = new FileIniDataParser();
            parser.Parser.Configuration.AssigmentSpacer = string.Empty;
            IniData data = File.Exists(fileName) ? parser.ReadFile(fileName) : new IniData();
            data[section][key] = value;
            parser.WriteFile(fileName, data, new UTF8Encoding(false));
            return true;
        }
    }
}
