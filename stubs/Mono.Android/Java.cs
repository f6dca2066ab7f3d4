// Stand-in for the Java.Lang, Java.Net and Java.Nio parts that the app uses, written from this app's calls.
using System;

namespace Java.Lang
{
    public class Object
    {
        string text;

        public static implicit operator Object(string value)
        {
            return new Object { text = value };
        }

        public override string ToString()
        {
            return text ?? base.ToString();
        }
    }

    public sealed class Class : Object
    {
        internal System.Type Type;

        public static Class FromType(System.Type type)
        {
            return new Class { Type = type };
        }
    }
}

namespace Java.Net
{
    public class InetAddress : Java.Lang.Object
    {
        // A real name lookup; a failure throws.
        public static InetAddress GetByName(string host)
        {
            System.Net.Dns.GetHostAddresses(host);
            // The resolved addresses are dropped, so the result carries none, unlike Java's, which
            // holds the address found.
            return new InetAddress();
        }
    }
}

namespace Java.Nio
{
    public abstract class Buffer : Java.Lang.Object
    {
        internal byte[] Data;
        internal int Position;

        public Buffer Rewind()
        {
            Position = 0;
            return this;
        }
    }

    public class ByteBuffer : Buffer
    {
        public static ByteBuffer Wrap(byte[] array)
        {
            return new ByteBuffer { Data = array };
        }
    }
}
