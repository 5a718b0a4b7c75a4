namespace VDXClient.Properties
{
    /// <summary>
    /// The client's application settings.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Name of the HKCU value that marks a completed password validation; it is deleted when
        /// the engine stops during one.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PasswordValidationCompletedSuccessfully")]
        public string PasswordValidationCompletedSuccessfully
        {
            get
            {
                return ((string)(this["PasswordValidationCompletedSuccessfully"]));
            }
            set
            {
                this["PasswordValidationCompletedSuccessfully"] = value;
            }
        }
    }
}
