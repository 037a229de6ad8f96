using System;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Binder of a clone whose type is given at construction; CloneDeserializationBinder takes it
    /// as its type parameter.
    /// </summary>
    public class CloneDeserializationBinderByType : System.Runtime.Serialization.SerializationBinder
    {
        private Type m_typeToDeserialize;

        public CloneDeserializationBinderByType(Type typeToDeserialize)
        {
            m_typeToDeserialize = typeToDeserialize;
        }

        public override Type BindToType(String assemblyName, String sTypeName)
        {
            // If the type name matches the full name of m_typeToDeserialize 
            // that type is used directly, otherwise the type is built 
            // from the type name and the assembly name passed in

            Type typeReturned = (sTypeName == m_typeToDeserialize.FullName) ?
                                    m_typeToDeserialize :
                                    Type.GetType(string.Format("{0}, {1}", sTypeName, assemblyName));
            return typeReturned;
        }
    }
}
