using System;
using System.Runtime.InteropServices;

namespace Common.Logging
{
    /// <param name="format">message to log with 0 or more format placeholders</param>
    /// <param name="args">values to be formatted and inserted into message</param>
    [ComVisible(true)]
    public delegate string FormatMessageHandler(string format, params object[] args);
    
    [ComVisible(true)]
    public interface IConfigurationReader
    {
        /// <summary>
        /// Returns the section as an untyped object, and callers cast it to the type they expect.
        /// </summary>
        Object GetSection(string sectionName);
    }
}
