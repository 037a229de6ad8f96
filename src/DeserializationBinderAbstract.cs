using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Rewrites assembly names in serialized type names to the assemblies listed in Assemblies, so
    /// data saved against other versions still binds.
    /// </summary>
    public abstract class DeserializationBinderAbstract : SerializationBinder
    {              
        private Dictionary<string, Assembly> m_dictAssemblies;
        private Regex m_regexAssembliesReplacer;

        /// <summary>
        /// Read from the base constructor, before the derived constructor body runs; it must return
        /// at least one assembly, with unique short names, or the constructor throws.
        /// </summary>
        protected abstract Assembly[] Assemblies { get; }

        [DebuggerStepThrough]
        public DeserializationBinderAbstract()
        {
            m_dictAssemblies = new Dictionary<string, Assembly>();
            StringBuilder sbAssemblies = new StringBuilder();
            foreach (Assembly asm in Assemblies)
            {
                m_dictAssemblies.Add(asm.GetName().Name, asm);
                sbAssemblies.Append('|');
                sbAssemblies.Append(asm.GetName().Name);
            }
            sbAssemblies.Remove(0, 1); // first |
            // Only dots are escaped; the names are otherwise used as regex alternatives as given.
            sbAssemblies.Replace(".", @"\.");

            // example: declarative<sourceallpl, WorkerCore, Version=1.0.0.0, Culture=neutral, PublicKeyToken=d889c1b946a4a5ef>
            m_regexAssembliesReplacer = new Regex(string.Format(@"(?<![\w.])(?<assembly>{0}),.*?PublicKeyToken=(null|.{{16}})", sbAssemblies), RegexOptions.ExplicitCapture);
        }

        private string MatchEvaluatorAssemblies(Match match)
        {
            if (match.Groups["assembly"].Success && m_dictAssemblies.ContainsKey(match.Groups["assembly"].Value))
            {
                return m_dictAssemblies[match.Groups["assembly"].Value].FullName;
            }
            return match.Value;
        }


        public override Type BindToType(string assemblyName, string typeName)
        {
            MatchEvaluator me = new MatchEvaluator(MatchEvaluatorAssemblies);

            // Assembly names embedded inside the type name, such as generic arguments, are
            // rewritten too.
            string concreteTypeName = m_regexAssembliesReplacer.Replace(typeName, me);
            string concreteAssemblyName = m_regexAssembliesReplacer.Replace(assemblyName, me);

            AssemblyName currentAssemblyName = new AssemblyName(assemblyName);

            Assembly assembly;
            // find it in known asemblies
            if (m_dictAssemblies.ContainsKey(currentAssemblyName.Name))
            {
                assembly = m_dictAssemblies[currentAssemblyName.Name];
            }
            else
            {
                // load from previous version; an assembly that cannot be loaded leaves null, so the
                // type is looked up by its full name below
                try
                {
                    assembly = Assembly.Load(concreteAssemblyName);
                }
                catch (IOException)
                {
                    assembly = null;
                }
            }

            Type deserializationType;
            if (assembly != null)
            {
                // GetType returns null rather than throwing when the type is absent, which leads
                // to the fallback below.
                deserializationType = assembly.GetType(concreteTypeName);
            }
            else
            {
                // need complete assembly name for GetType
                deserializationType = Type.GetType(String.Format("{0}, {1}", concreteTypeName, concreteAssemblyName));
            }


            // last chance for Pl. Try it in common libs dir
            if (deserializationType == null)
            {
                // Fallback lookup of the same type name in this assembly when it is among the
                // known ones, otherwise by the assembly's name.
                string assemblyName_Pl = "Quest.Compare.Schema.Common.Pl";
                if (m_dictAssemblies.ContainsKey(assemblyName_Pl))
                {
                    assembly = m_dictAssemblies[assemblyName_Pl];
                }
                else
                {
                    assembly = null;
                }
                
                if (assembly != null)
                {
                    deserializationType = assembly.GetType(concreteTypeName);
                }
                else
                {
                    // need complete assembly name for GetType
                    deserializationType = Type.GetType(String.Format("{0}, {1}", concreteTypeName, assemblyName_Pl));
                }
            }
                return deserializationType;
        }
    }
}
