using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

namespace Alrodor.Common
{
    /// <summary>
    /// Helpers for StateRetention: logging, generic conversion, object encoding and the settings folder.
    /// </summary>
    public static class Toolbox
    {
        /// <summary>
        /// Writes the message and the exception to the trace listeners.
        /// </summary>
        public static void LogException(Exception ex, string message)
        {
            Trace.TraceError("{0}: {1}", message, ex);
        }

        /// <summary>
        /// Casts the value to T; null gives default(T), so a value type comes back as its empty value.
        /// </summary>
        public static T CastGeneric<T>(object value)
        {
            return value == null ? default(T) : (T)value;
        }

        /// <summary>
        /// Converts the value to T. Null or empty text gives default(T); text is parsed with the
        /// current culture, the one its ToString used when it was stored.
        /// </summary>
        public static T ConvertGeneric<T>(object value)
        {
            if (value is T)
            {
                return (T)value;
            }

            if (value == null || value as string == string.Empty)
            {
                return default(T);
            }

            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
            {
                return (T)Enum.Parse(type, value.ToString());
            }

            return (T)Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Serializes the object (binary formatter), compresses it with GZip and returns it as Base64.
        /// </summary>
        public static string CompressAndEncodeObject(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(stream, CompressionMode.Compress, true))
                {
                    new BinaryFormatter().Serialize(gzip, value);
                }

                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Reverses CompressAndEncodeObject. Empty or unreadable text gives null.
        /// </summary>
        public static object DecompressAndDecodeObject(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            MemoryStream data = new MemoryStream();
            try
            {
                using (GZipStream gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(value)), CompressionMode.Decompress))
                {
                    gzip.CopyTo(data);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "Failed to decode object");
                return null;
            }

            return SerializationHelper.Deserialize(data, null);
        }

        /// <summary>
        /// Returns the folder (created if missing) under the user's application data folder, e.g.
        /// ApplicationData\Alrodor\Settings.
        /// </summary>
        public static string GetApplicationDataDirectory(string folder)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Alrodor", folder);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
