/*
 * Declares an exception type for the SBMath namespace that adds no members of its own; each of its
 * four constructors passes its arguments unchanged to the matching System.Exception constructor.
 */
#pragma warning disable IDE1006 // Naming Styles

namespace SBMath
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public class EElMathException : Exception
    {
        
        /// <summary>
        /// Serialization constructor, used when the exception is rebuilt from stored
        /// SerializationInfo during deserialization.
        /// </summary>
        public EElMathException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context)
        {
        }
        
        public EElMathException(string message, Exception innerException) : 
                base(message, innerException)
        {
        }
        
        public EElMathException(string message) : 
                base(message)
        {
        }
        
        public EElMathException() : 
                base()
        {
        }
    }
} // namespace SBMath

#pragma warning restore IDE1006 // Naming Styles
