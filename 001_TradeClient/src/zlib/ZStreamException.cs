/*
 * An IOException subtype with a parameterless and a message-only constructor.
 */
using System;
using System.Runtime.CompilerServices;

namespace zlib
{
    [Serializable]
    public class ZStreamException : System.IO.IOException
    {
        public ZStreamException() {}
        public ZStreamException(String s) : base(s) {} 
	}
}
