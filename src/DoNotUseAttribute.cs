/*
 * Attribute for any code element, once per element and inherited, carrying an optional description
 * read back through Value.
 */
using System;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class DoNotUseAttribute: Attribute, IValued<string>
    {
        /// <summary>
        /// Stays empty, not null, when the parameterless constructor is used.
        /// </summary>
        private string _sValue = string.Empty;
        public DoNotUseAttribute()
        {
        }

        public DoNotUseAttribute(string sDoNotUseDescription)
        {
            _sValue = sDoNotUseDescription;
        }

        public string Value
        {
            get
            {
                return _sValue;
            }
        }
    }
}
