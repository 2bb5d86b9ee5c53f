/*
 * Wraps the Win32 private-profile functions for one INI file whose path is checked at
 * construction. Reads and writes go straight to kernel32 on each call, with no caching. Values are
 * read into fixed buffers, and a missing key and an empty value both come back as the caller's
 * default.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace FenvaRen
{
    public class IniFile
    {

        /// <summary>
        /// Public and mutable; every call uses whatever path it holds at that moment.
        /// </summary>
        public String fileName;

        #region IniFile

        /// <summary>
        /// Throws FileNotFoundException when the file is missing, so this class never starts a new
        /// file.
        /// </summary>
        public IniFile(String fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException(fileName + " does not exist", fileName);
            this.fileName = fileName;
        }

        #endregion

        #region DllImport

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileSection(string section, IntPtr lpReturnedString, int size, string filePath);
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileSection(string section, string val, string filePath);

        #endregion

        #region WriteToIniFile

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.fileName);
        }

        #endregion
        #region ReadFromIniFile

        public string IniReadValue(string Section, string Key, string Def)
        {

            // The 255-character buffer limits the result, and longer values are cut short by the
            // API. An empty result is treated as missing, so Def is returned.
            StringBuilder sb = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", sb, 255, this.fileName);
            string s = sb.ToString();
            if (s == string.Empty) s = Def;
            return s;

        }

        #endregion
        #region ReadFromIniFileInt

        public int IniReadInt(string Section, string Key, int Def)
        {

            // Def is returned when the key is absent.
            int s = GetPrivateProfileInt(Section, Key, Def, this.fileName);
            return s;

        }

        #endregion
        #region ReadIniFileSubSectionNames

        public string[] IniReadSection(string Section)
        {

            StringBuilder sb = new StringBuilder();
            // A fixed 2048-byte unmanaged buffer holds the section; larger sections are cut short
            // by the API. Each byte is widened directly to a char.
            IntPtr buffer = Marshal.AllocCoTaskMem(2048);

            try
            {

                int bytes = GetPrivateProfileSection(Section, buffer, 2048, this.fileName);
                // The count excludes only the final list terminator. For example, "a=1\0b=2\0\0"
                // returns 8, the loop copies the 7 characters "a=1\0b=2", and Split yields
                // ["a=1","b=2"]. An empty or missing section returns 0 and yields a single empty
                // string.
                for (int i = 0; i < bytes - 1; ++i)
                {
                    sb.Append((char)Marshal.ReadByte(new IntPtr(buffer.ToInt64() + i)));
                }
            }
            finally
            {

                Marshal.FreeCoTaskMem(buffer);
            }
            string result = sb.ToString();
            return result.Split('\0');
        }

        #endregion
        #region WriteIniFileSubSection

        /// <summary>
        /// Value holds null-separated key=value pairs that replace the section's existing entries.
        /// </summary>
        public void IniWriteSection(string Section, string Value)
        {

            WritePrivateProfileSection(Section, Value, this.fileName);

        }

        #endregion
        #region DeleteSection

        public void IniDeleteSection(string Section)
        {
            // A null key tells the API to remove the whole section.
            WritePrivateProfileString(Section, null, null, this.fileName);
        }

        #endregion
    }
}
