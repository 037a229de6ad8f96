/*
 * Saves a small executable whose entry point calls a given static method, so that a test method
 * can run in a process of its own. Write defines a dynamic assembly with one abstract sealed type
 * holding Main(string[]), emits a call to the method, makes Main the entry point, saves the file
 * and returns its full path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>
    /// Writes a program whose Main calls a public static method of the tests, handing on its
    /// arguments when the method takes them.
    /// </summary>
    internal static class HostProgram
    {
        /// <summary>
        /// The method must be public and static and take either no parameters or one string array,
        /// since Main hands on only its own args.
        /// </summary>
        public static string Write(string sFolder, string sName, MethodInfo methodinfo)
        {
            AssemblyBuilder assemblybuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(
                new AssemblyName(sName), AssemblyBuilderAccess.Save, sFolder);
            // The module's file name matches the saved file, so the module is written inside the
            // single-file executable.
            ModuleBuilder modulebuilder = assemblybuilder.DefineDynamicModule(sName, sName + ".exe");
            TypeBuilder typebuilder = modulebuilder.DefineType(sName, TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            MethodBuilder methodbuilderMain = typebuilder.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), new[] { typeof(string[]) });
            ILGenerator ilgenerator = methodbuilderMain.GetILGenerator();
            // Main's args are pushed only when the method has parameters; otherwise the call takes
            // nothing.
            if (methodinfo.GetParameters().Length > 0)
                ilgenerator.Emit(OpCodes.Ldarg_0);
            ilgenerator.Emit(OpCodes.Call, methodinfo);
            ilgenerator.Emit(OpCodes.Ret);
            // The type is finished before the entry point is set and the assembly saved, because
            // only created types can be saved.
            typebuilder.CreateType();
            assemblybuilder.SetEntryPoint(methodbuilderMain);
            assemblybuilder.Save(sName + ".exe");
            return Path.Combine(sFolder, sName + ".exe");
        }
    }
}
