using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Common.Logging
{
    /// <summary>
    /// Represents a configuration file error that will be throws by the builders and factories of the Common.Logging framework
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class ConfigurationException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationException"/> class.
        /// </summary>
        public ConfigurationException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ConfigurationException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="rootCause">The root cause.</param>
        public ConfigurationException(string message, Exception rootCause) : base(message, rootCause) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationException"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected ConfigurationException( SerializationInfo info, StreamingContext context ) : base( info, context ) { }
    }
}
