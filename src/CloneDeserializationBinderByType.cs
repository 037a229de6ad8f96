using System;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Non-generic twin of CloneDeserializationBinder: the type to clone is given at construction.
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
            return (sTypeName == m_typeToDeserialize.FullName) ?
                        m_typeToDeserialize :
                        Type.GetType(string.Format("{0}, {1}", sTypeName, assemblyName));
        }
    }
}
