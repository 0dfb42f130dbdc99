/*
 * Saves an object graph to a file as base64 text of its BinaryFormatter bytes and reads it back,
 * or deserializes an object from a memory stream. Failures are swallowed: Serialize returns
 * silently and both Deserialize overloads return null. A SerializationBinder can be passed to
 * redirect type lookup. AssemblySerializationBinder does this by resolving every serialized type
 * name to one fixed type.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace Alrodor.Common
{
    public class SerializationHelper
    {
        /// <summary>
        /// Serializes the given object.
        /// </summary>
        /// <param name="data">Data type to be serialized.</param>
        /// <param name="filePath">Path to serialized file (thing.fse)</param>
        public static void Serialize(object data, string filePath)
        {
            try
            {
                // The second argument, false, overwrites an existing file, so a failure after this
                // point leaves the file empty once the finally block closes it.
                StreamWriter writer = new StreamWriter(filePath, false);
                try
                {
                    MemoryStream stream = new MemoryStream();
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, data);

                    // GetBuffer returns the stream's whole internal array, which can be longer
                    // than its Length, so unused trailing bytes are encoded along with the
                    // serialized data.
                    string buffer = Convert.ToBase64String(stream.GetBuffer());
                    writer.Write(buffer);
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Deserializes.
        /// </summary>
        /// <param name="filePath">Path to serialized file (thing.fse).</param>
        /// <param name="binder">Serialization binder.</param>
        public static object Deserialize(string filePath, SerializationBinder binder)
        {
            object obj = new object();
            try
            {
                StreamReader stream = new StreamReader(filePath);
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();

                    if (binder != null)
                    {
                        formatter.Binder = binder;
                    }

                    // The file must hold only the base64 text written by Serialize; text that is
                    // not valid base64 throws FormatException here, and the result becomes null.
                    string buffer = stream.ReadToEnd();
                    byte[] byteArray = Convert.FromBase64String(buffer);

                    MemoryStream data = new MemoryStream(byteArray);

                    obj = formatter.Deserialize(data);
                }
                catch (Exception ex)
                {
                    obj = null;
                }
                finally
                {
                    stream.Close();
                }
            }
            catch
            {
                obj = null;
            }

            return obj;
        }

        /// <summary>
        /// Deserializes data in given MemoryStream.
        /// </summary>
        /// <param name="stream">Memory Stream containing data to be deserialized.</param>
        /// <param name="binder">Serialization binder.</param>
        public static object Deserialize(MemoryStream stream, SerializationBinder binder)
        {
            object obj = null;

            try
            {
                if (stream.Length > 0)
                {
                    // Rewinds because a stream that has just been written to is positioned at its
                    // end; an empty stream skips this and yields null.
                    stream.Position = 0;
                    BinaryFormatter formatter = new BinaryFormatter();

                    if (binder != null)
                    {
                        formatter.Binder = binder;
                    }

                    obj = formatter.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                obj = null;
            }

            return obj;
        }
    }

    //  Simple version checking / binding for deserialization. 
    public sealed class AssemblySerializationBinder : SerializationBinder
    {
        private Type _type;
        public AssemblySerializationBinder(Type type)
        {
            _type = type;
        }
        /// <summary>
        /// Both names are ignored, so every type named in the serialized data is bound to the type
        /// given to the constructor.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            return _type;
        }
    }
}
