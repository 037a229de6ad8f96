/*
 * Checks the binary serialization helpers. A list of samples is written and read back three ways:
 * through a temporary file, through the default file used when the name is empty, and through a
 * file beside an assembly. Each result is compared by value with freshly built samples. Clone is
 * checked through both its generic and its object overload for an equal but distinct copy. The
 * binder tests pass type names that carry an assembly version other than the loaded one, including
 * one inside a generic argument, and expect the loaded types back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>
    /// Equals compares both fields, so Assert.Equal on lists compares contents rather than
    /// references. The hash uses only the number, which keeps equal samples at equal hashes.
    /// </summary>
    [Serializable]
    public class SerializedSample
    {
        public int nNumber;
        public string sText;

        public override bool Equals(object obj)
        {
            SerializedSample sample = obj as SerializedSample;
            return sample != null && sample.nNumber == nNumber && sample.sText == sText;
        }

        public override int GetHashCode()
        {
            return nNumber;
        }
    }

    /// <summary>Job 2: serialize, deserialize and clone objects.</summary>
    public class SerializationTests
    {
        /// <summary>
        /// Lists only the test assembly, so the binder test shows names with any version resolving
        /// to types from it.
        /// </summary>
        private class TestAssemblyBinder : DeserializationBinderAbstract
        {
            protected override Assembly[] Assemblies
            {
                get { return new[] { typeof(SerializedSample).Assembly }; }
            }
        }

        /// <summary>
        /// Builds new instances on every call, so each expected list is independent of the objects
        /// that went through the serializer.
        /// </summary>
        private static List<SerializedSample> Samples()
        {
            return new List<SerializedSample>
            {
                new SerializedSample { nNumber = 1, sText = "one" },
                new SerializedSample { nNumber = 2, sText = "two" }
            };
        }

        [Fact]
        public void ObjectsRoundTripThroughAFile()
        {
            string sFile = Path.GetTempFileName();
            BinarySerializer.SerializeObjects(sFile, Samples());
            Assert.Equal(Samples(), (IEnumerable<SerializedSample>)BinarySerializer.DeserializeObjects(sFile));
            File.Delete(sFile);

            // With an empty name the data goes to a default file. The cleanup below removes that
            // file: the startup path plus a backslash, with its extension changed to bin. For a
            // startup path of C:\app, that is the file C:\app\.bin.
            BinarySerializer.SerializeObjects(string.Empty, Samples());
            Assert.Equal(Samples(), (IEnumerable<SerializedSample>)BinarySerializer.DeserializeObjects(string.Empty));
            File.Delete(Path.ChangeExtension(System.Windows.Forms.Application.StartupPath + '\\', "bin"));
        }

        [Fact]
        public void ObjectsRoundTripBesideAnAssembly()
        {
            Assembly assembly = typeof(SerializedSample).Assembly;
            BinarySerializer.SerializeObjects(assembly, Samples());
            Assert.Equal(Samples(), (IEnumerable<SerializedSample>)BinarySerializer.DeserializeObjects(assembly));
            // The file sits in the assembly's folder, named the same way as the default file: for
            // a folder C:\lib, that is C:\lib\.bin.
            File.Delete(Path.ChangeExtension(Path.GetDirectoryName(assembly.Location) + '\\', "bin"));
        }

        [Fact]
        public void CloneGivesAnEqualSeparateCopy()
        {
            SerializedSample sample = Samples()[0];
            // Both overloads are checked, because the object overload returns an object that must
            // still compare equal to the sample.
            SerializedSample sampleGeneric = BinarySerializer.Clone(sample);
            object oClone = BinarySerializer.Clone((object)sample);
            Assert.Equal(sample, sampleGeneric);
            Assert.NotSame(sample, sampleGeneric);
            Assert.Equal(sample, oClone);
            Assert.NotSame(sample, oClone);
        }

        [Fact]
        public void BindersMapOtherVersionsToTheKnownAssemblies()
        {
            string sAssembly = typeof(SerializedSample).Assembly.GetName().Name;
            string sOldVersion = sAssembly + ", Version=9.9.9.9, Culture=neutral, PublicKeyToken=null";
            TestAssemblyBinder binder = new TestAssemblyBinder();

            Assert.Equal(typeof(SerializedSample), binder.BindToType(sOldVersion, typeof(SerializedSample).FullName));
            // The generic argument's assembly-qualified name sits inside double brackets, so the
            // inner assembly reference must be mapped as well as the outer List type.
            Assert.Equal(typeof(List<SerializedSample>), binder.BindToType(typeof(List<>).Assembly.FullName,
                "System.Collections.Generic.List`1[[" + typeof(SerializedSample).FullName + ", " + sOldVersion + "]]"));
            // A type name that ends in the assembly name keeps its own name.
            Assert.Equal(typeof(List<J02Quest.Compare.General.Sys.Tests>), binder.BindToType(typeof(List<>).Assembly.FullName,
                "System.Collections.Generic.List`1[[" + typeof(J02Quest.Compare.General.Sys.Tests).FullName + ", " + sOldVersion + "]]"));

            // An assembly that is neither known nor loadable gives no type; it does not throw.
            Assert.Null(binder.BindToType("Missing.Assembly, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "Missing.Type"));

            // The clone binder is expected to resolve the same foreign-version name to the sample
            // type.
            Assert.Equal(typeof(SerializedSample), new CloneDeserializationBinder<SerializedSample>().BindToType(sOldVersion, typeof(SerializedSample).FullName));
        }
    }
}

namespace J02Quest.Compare.General.Sys
{
    /// <summary>A type whose full name ends in the test assembly's name.</summary>
    public class Tests
    {
    }
}
