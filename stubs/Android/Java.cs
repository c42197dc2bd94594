// Stand-in for the Android platform (Mono.Android): Java.Lang, Java.IO, Java.Interop and Android.Runtime,
// the Java base types the app's code sees. Draws nothing.
using System;
using System.Globalization;
using System.IO;

namespace Android.Runtime
{
    /// <summary>Every Java-side object; what JavaCast works on.</summary>
    public interface IJavaObject
    {
    }
}

namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        /// <summary>
        /// This is a plain managed cast, so an object whose class does not implement TResult throws
        /// InvalidCastException. Xamarin's JavaCast checks the Java-side type instead and can hand
        /// back a new wrapper of TResult.
        /// </summary>
        public static TResult JavaCast<TResult>(this Android.Runtime.IJavaObject instance) where TResult : class, Android.Runtime.IJavaObject
        {
            return (TResult)instance;
        }
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject, IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// This is empty here. In Mono.Android, disposing releases the object's reference to its
        /// Java peer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(bool value) { return new Boxed(value); }
        public static implicit operator Object(int value) { return new Boxed(value); }
        public static implicit operator Object(string value) { return value == null ? null : new Boxed(value); }
        public static explicit operator bool(Object value) { return Convert.ToBoolean(((Boxed)value).Value); }
        public static explicit operator int(Object value) { return Convert.ToInt32(((Boxed)value).Value); }
        public static explicit operator string(Object value) { return value?.ToString(); }

        // A boxed Java value (Integer, Boolean, String, ...) as Bundle.Get and View.GetTag hand them out.
        internal static Object Wrap(object value)
        {
            return value == null ? null : value as Object ?? new Boxed(value);
        }

        private sealed class Boxed : Object
        {
            internal readonly object Value;

            internal Boxed(object value)
            {
                Value = value;
            }

            public override string ToString()
            {
                return Value is bool b ? (b ? "true" : "false") : Convert.ToString(Value, CultureInfo.InvariantCulture);
            }

            public override bool Equals(object obj)
            {
                return obj is Boxed other && Equals(Value, other.Value);
            }

            public override int GetHashCode()
            {
                return Value.GetHashCode();
            }
        }
    }

    public class Throwable : System.Exception, Android.Runtime.IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public sealed class Class : Object
    {
        internal readonly Type Type;

        private Class(Type type)
        {
            Type = type;
        }

        public static Class FromType(Type type)
        {
            return new Class(type);
        }
    }

    public class Runtime : Object
    {
        private static readonly Runtime Instance = new Runtime();

        public static Runtime GetRuntime()
        {
            return Instance;
        }

        /// <summary>
        /// This is fixed at 256 MiB (268435456 bytes) in this stub, whereas Android reports the
        /// heap limit of the running VM.
        /// </summary>
        public long MaxMemory()
        {
            return 256L * 1024 * 1024;
        }

        /// <summary>Runs the program on this machine; a missing program is an IOException, as on Android.</summary>
        public Process Exec(string[] progArray)
        {
            var info = new System.Diagnostics.ProcessStartInfo(progArray[0]) { RedirectStandardOutput = true, UseShellExecute = false };
            for (int i = 1; i < progArray.Length; i++)
            {
                info.ArgumentList.Add(progArray[i]);
            }
            try
            {
                return new Process(System.Diagnostics.Process.Start(info));
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                throw new Java.IO.IOException("Cannot run program \"" + progArray[0] + "\": " + e.Message);
            }
        }
    }

    public class Process : Object
    {
        private readonly System.Diagnostics.Process process;

        internal Process(System.Diagnostics.Process process)
        {
            this.process = process;
        }

        public Stream InputStream
        {
            get { return process.StandardOutput.BaseStream; }
        }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        private readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public bool Exists()
        {
            return System.IO.File.Exists(path) || Directory.Exists(path);
        }
    }

    public class InputStreamReader : Java.Lang.Object
    {
        internal readonly StreamReader Reader;

        public InputStreamReader(Stream stream)
        {
            Reader = new StreamReader(stream);
        }
    }

    public class BufferedReader : Java.Lang.Object
    {
        private readonly InputStreamReader input;

        public BufferedReader(InputStreamReader input)
        {
            this.input = input;
        }

        public string ReadLine()
        {
            return input.Reader.ReadLine();
        }
    }
}
