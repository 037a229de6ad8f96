/*
 * Exposes three application-scoped string settings through ApplicationSettingsBase. Each defaults
 * to an empty string when the configuration has no value for it.
 */
using System.Configuration;

namespace Quest.Compare.General.Sys
{
    public class InstanceTypeSettings : ApplicationSettingsBase
    {
        [ApplicationScopedSetting()]
        [DefaultSettingValue("")]
        public string InstanceTypeName
        {
            // The indexer key must match the property name, because the settings base looks values
            // up by that name.
            get { return (string)this["InstanceTypeName"]; }
            set { this["InstanceTypeName"] = value; }
        }

        [ApplicationScopedSetting()]
        [DefaultSettingValue("")]
        public string InstanceTypeConfigurationSource
        {
            get { return (string)this["InstanceTypeConfigurationSource"]; }
            set { this["InstanceTypeConfigurationSource"] = value; }
        }

        [ApplicationScopedSetting()]
        [DefaultSettingValue("")]
        public string InstanceTypeConfigurationSourceType
        {
            get { return (string)this["InstanceTypeConfigurationSourceType"]; }
            set { this["InstanceTypeConfigurationSourceType"] = value; }
        }
    }
}
