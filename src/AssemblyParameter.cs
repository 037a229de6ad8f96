/*
 * Pairs an integer with an assembly and an arbitrary tag. Equality uses only the assembly and the
 * integer, so Tag never affects Equals, the hash code or the == and != operators.
 */
using System;
using System.Reflection;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Summary description for AssemblyParameter.
    /// </summary>
    public class AssemblyParameter
    {
        /// <summary>
        /// This shared instance has a null assembly and Parameter 0. Its fields are public and
        /// writable, so a change to it is seen by every user.
        /// </summary>
        public static readonly AssemblyParameter Empty = new AssemblyParameter();

        public int Parameter;
        public Assembly LinkedAssembly;
        public object Tag;

        public AssemblyParameter( int nParam, Assembly asmbl, object oTag ) : this()
        {
            Parameter = nParam;
            LinkedAssembly = asmbl;
            Tag = oTag;
        }

        public AssemblyParameter()
        {

        }

        public override bool Equals( object oObj )
		{
			if( oObj == null )
			{
				return false;
			}

			Type type_obj = oObj.GetType();
			// Accepts the exact type or any subclass, so a derived instance can equal a base one
			// when the assembly and Parameter match.
			if( !type_obj.Equals( typeof( AssemblyParameter ) ) && !type_obj.IsSubclassOf( typeof( AssemblyParameter ) ) )
			{
				return false;
			}

			AssemblyParameter asmblparam_cmp = (AssemblyParameter)oObj;
			if( LinkedAssembly == asmblparam_cmp.LinkedAssembly && Parameter == asmblparam_cmp.Parameter )
			{
				return true;
			}

			return false;
		}

		public override int GetHashCode()
		{
			int nAssemblyHash = LinkedAssembly != null ? LinkedAssembly.GetHashCode() : 0;
			// Example: a null assembly with Parameter 2 hashes to 17*0 + 97*2 = 194.
			return 17*nAssemblyHash + 97*Parameter;
		}

		public static bool operator ==( AssemblyParameter asmblparam, object oObj )
		{
			// object.Equals handles nulls on both sides before it calls the override, so comparing
			// a null AssemblyParameter with null gives true.
			return object.Equals( asmblparam, oObj );
		}

		public static bool operator !=( AssemblyParameter asmblparam, object oObj )
		{
			return !object.Equals( asmblparam, oObj );
		}
    }
}
