using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Reflection;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Static class to serialize and deserialize and clone objects using Binary Formatter
    /// </summary>
    public class BinarySerializer
    {
        /// <summary>
        /// Serializes specified objects the strFullFilename
        /// </summary>
        /// <param name="strFullFilename">Full path to file to serialize object to. Use string empty to use current folder and bin extension</param>
        /// <param name="ienumerable">The objects to serialize</param>
        /// <example>
        /// List<STest> lstst = new List<STest>();
        /// STest st = new STest();
        /// st.B2True = true;
        /// st.IInt = 32;
        /// st.SString = "Test String";
        /// lstst.Add(st);
        /// BinarySerializer.SerializeObjects(string.Empty, lstst);
        /// </example>
        public static void SerializeObjects
            (string strFullFilename, IEnumerable ienumerable)
        {
            // If none specified use the current Folder
            if (strFullFilename == null || strFullFilename == string.Empty)
                strFullFilename =
                Path.ChangeExtension
                    (Application.StartupPath + '\\',"bin" );

            // With no name given, ChangeExtension on a path ending in a separator adds ".bin" as
            // the whole file name, so a startup folder of C:\App gives C:\App\.bin.
            IFormatter binaryformatter = new BinaryFormatter();
            // create file, will overwrite if exists
            Stream stream = new FileStream
                                (strFullFilename, FileMode.Create,
                                FileAccess.Write, FileShare.None);
            // FileMode.Create has already truncated any existing file, so if Serialize throws, the
            // file holds only what was written so far. FileShare.None keeps other readers and
            // writers out until Close.
            try
            {
                // The whole collection is written as one graph, so every element and everything it
                // references must be serializable.
                binaryformatter.Serialize(stream, ienumerable);
            }
            finally
            {
                stream.Close();
            }
        }

        public static void SerializeObjects
            (Assembly assembly, IEnumerable ienumerable)
        {
            string strFullFilename = string.Empty;
            // A null assembly falls back to the assembly containing this class. Its folder may
            // differ from the Application.StartupPath that the string overload uses.
            if (assembly == null)
                strFullFilename =
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            else
                strFullFilename =
                    Path.GetDirectoryName(assembly.Location);
            // Same naming as the string overload's default: the folder plus a file named ".bin".
            SerializeObjects(Path.ChangeExtension(strFullFilename + '\\', "bin"), ienumerable);
        }

        /// <summary>
        /// Deserializes objects from the strFullFilename
        /// </summary>
        /// <param name="strFullFilename">Full path to file to deserialize object from. Use string empty to use current folder and bin extension</param>
        /// <returns>The list of deserialized objects</returns>
        public static IEnumerable DeserializeObjects
            (string strFullFilename)
        {
            // If none specified use the current Folder
            if (strFullFilename == null || strFullFilename == string.Empty)
                strFullFilename =
                Path.ChangeExtension
                        (Application.StartupPath + '\\', "bin");

            IFormatter binaryformatter = new BinaryFormatter();
            // FileMode.Open throws FileNotFoundException when the file does not exist.
            // FileShare.Read lets other readers open it at the same time.
            Stream stream = new FileStream
                                (strFullFilename, FileMode.Open,
                                FileAccess.Read, FileShare.Read);
            IEnumerable ienumerable;
            try
            {
                // The as cast yields null rather than throwing when the stored root object is not
                // an IEnumerable.
                ienumerable = binaryformatter.Deserialize(stream)
                    as IEnumerable;
            }
            finally
            {
                stream.Close();
            }
            return ienumerable;
        }

        public static IEnumerable DeserializeObjects(Assembly assembly)
        {
            string strFullFilename = string.Empty;
            if (assembly == null)
                strFullFilename =
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            else
                strFullFilename =
                    Path.GetDirectoryName(assembly.Location);
            // Reads the same file that SerializeObjects(Assembly) writes for the same assembly.
            return DeserializeObjects(Path.ChangeExtension(strFullFilename + '\\', "bin"));
        }

        /// <summary>
        /// Generic clone function using binary serialization
        /// </summary>
        /// <typeparam name="TType">The type of object to clone</typeparam>
        /// <param name="tType">The object to clone</param>
        /// <returns>The cloned object</returns>
        /// <example>
        /// STest stClone = BinarySerializer.Clone<STest>(st);
        /// </example>
        public static TType Clone<TType>
                    (TType tType)
        {
            // Create a serializable binary formatter
            MemoryStream streamInMemory = new MemoryStream();
            // Each call uses a fresh stream and formatter, so clones share nothing. Every object
            // reachable from tType is duplicated, and all of them must be serializable.
            IFormatter formatterBinary = new BinaryFormatter();
            // Apply our custom binder to handle issues with incompatible assemblies
            formatterBinary.Binder = new CloneDeserializationBinder<TType>();
            // Convert the object into the binary stream
            formatterBinary.Serialize(streamInMemory, tType);
            // Set the file position of the cursor to the first position in the strem
            streamInMemory.Position = 0;
            // Deserialize the object using the custom binder
            return (TType)formatterBinary.Deserialize(streamInMemory);
        }

        /// <summary>
        /// Non generic clone using binary serialization
        /// </summary>
        /// <param name="oToClone"></param>
        /// <returns>The cloned object</returns>
        public static object Clone(object oToClone)
        {
            // Create a serializable binary formatter
            MemoryStream streamInMemory = new MemoryStream();
            // oToClone must not be null, since GetType is called on it first. The binder is keyed
            // to its runtime type, not a static one.
            IFormatter formatterBinary = new BinaryFormatter();
            // Apply/update our custom binder to handle issues with incompatible assemblies
            formatterBinary.Binder = new CloneDeserializationBinderByType(oToClone.GetType());
            // Convert the object into the binary stream
            formatterBinary.Serialize(streamInMemory, oToClone);
            // Set the file position of the cursor to the first position in the strem
            streamInMemory.Position = 0;
            // Deserialize the object using the custom binder
            return (formatterBinary.Deserialize(streamInMemory));
        }
    }
}
