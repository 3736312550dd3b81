namespace Obderen.Business.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Configuration;
    using System.Collections.Specialized;
    using System.Windows.Forms;
    using Data;
    using Data.DAL;
    using Contracts.NPoco;
    using Contracts;

    /// <summary>
    /// Database settings provider
    /// </summary>
    internal class DataBaseSettingsProvider : SettingsProvider, IApplicationSettingsProvider
    {
        /// <summary>
        /// The name always comes from GlobalSettings.ApplicationProductName; assignments are
        /// ignored.
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                return GlobalSettings.ApplicationProductName;
            }
            set
            { }
        }

        #region [ Class Fields ]

        /// <summary>
        /// The data access
        /// </summary>
        private SettingsDal dal;

        /// <summary>
        /// The list of the settings
        /// </summary>
        private List<Settings> dataList;

        /// <summary>
        /// The dictionary (settings) -> Value
        /// </summary>
        private Dictionary<string, Settings> dataDict;

        #endregion

        #region [ Methods ]

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="name"></param>
        /// <param name="col"></param>
        public override void Initialize(string name, NameValueCollection col)
        {
            // The passed name is replaced by ApplicationName, so the provider registers under the
            // product name.
            base.Initialize(this.ApplicationName, col);

            this.dal = new SettingsDal();

            // The whole settings table is cached here; reads are served from this cache until the
            // next save reloads it.
            this.LoadAllData();
        }

        /// <summary>
        /// Load all the data and create a dictionary Key-> Value for it
        /// </summary>
        private void LoadAllData()
        {
            // ToDictionary throws on duplicate keys, so the table must hold each key only once.
            this.dataList = this.dal.GetList();

            this.dataDict = this.dataList.ToDictionary(x => x.Key);
        }

        /// <summary>
        /// Set the values that came from the Settings class.
        /// Load the values the 1st time
        /// </summary>
        /// <param name="context"></param>
        /// <param name="propvals"></param>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection propvals)
        {
            // Reloading first picks up rows written elsewhere since Initialize, so only changed
            // values are overwritten.
            this.LoadAllData();

            foreach (SettingsPropertyValue spv in propvals)
            {
                // Only changed values are written; user scoped settings and null serialized values
                // are skipped.
                if (spv.IsDirty && spv.SerializedValue != null && !IsUserScoped(spv.Property))
                {
                    string key = spv.Name;

                    if (this.IsWorkstationScoped(spv.Property))
                    {
                        // Workstation settings get the ApplicationID suffix, the same key
                        // GetPropertyValue reads back.
                        key = key + "_" + GlobalSettings.ApplicationID;
                    }
                    
                    //Update the existing entry or create a new one
                    if (this.dataDict.ContainsKey(key))
                    {
                        // Rows whose stored text already matches are left unmarked, so SaveList
                        // writes only real changes.
                        if (spv.SerializedValue.ToString() != this.dataDict[key].Value)
                        {
                            this.dataDict[key].Value = spv.SerializedValue.ToString();
                            this.dataDict[key].IsDirtyNP = true;
                        }
                    }
                    else
                    {
                        Settings newSet = new Settings();
                        newSet.Key = key;
                        newSet.Value = spv.SerializedValue.ToString();

                        // New rows are flagged both new and dirty so SaveList inserts them rather
                        // than updating.
                        newSet.IsNewNP = true;
                        newSet.IsDirtyNP = true;

                        this.dataList.Add(newSet);

                        // Added to the dictionary as well, so a second property mapping to the
                        // same key within this call updates this row instead of adding a
                        // duplicate.
                        this.dataDict.Add(newSet.Key, newSet);
                    }
                }
            }

            // The full list is handed over; the IsNewNP and IsDirtyNP flags tell the data layer
            // what to write.
            this.dal.SaveList(this.dataList);
        }

        /// <summary>
        /// Get the values for the application Settings
        /// </summary>
        /// <param name="context"></param>
        /// <param name="props"></param>
        /// <returns></returns>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection props)
        {
            SettingsPropertyValueCollection settings = new SettingsPropertyValueCollection();

            // The version is always "1", so versioned upgrade of stored values never applies.
            string version = this.GetCurrentVersionNumber();

            foreach (SettingsProperty setting in props)
            {
                SettingsPropertyValue spv = this.GetPropertyValue(setting, version);
                settings.Add(spv);
            }

            return settings;
        }

        /// <summary>
        /// Leaves SerializedValue unset when no row exists, so the property's DefaultSettingValue
        /// is used.
        /// </summary>
        private SettingsPropertyValue GetPropertyValue(SettingsProperty prop, string version)
        {
            // Create a new PropertyValue from the SettingsProperty
            SettingsPropertyValue propVal = new SettingsPropertyValue(prop);

            // Set the key
            string key = prop.Name;

            // Must build the key exactly as SetPropertyValues does, or workstation values would
            // never be found.
            if (this.IsWorkstationScoped(prop))
            {
               key = prop.Name + "_" + GlobalSettings.ApplicationID;
            }

            // Check to see if we have a value in the database
            if (this.dataDict.ContainsKey(key))
               propVal.SerializedValue = this.dataDict[key].Value;

            //We are not dirty since we havent changed any values
            propVal.IsDirty = false;

            return propVal;
        }

        /// <summary>
        /// Check the application scope
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        private bool IsApplicationScoped(SettingsProperty prop)
        {
            return this.HasSettingScope(prop, typeof(ApplicationScopedSettingAttribute));
        }

        /// <summary>
        /// Check the user scope
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        private bool IsUserScoped(SettingsProperty prop)
        {
            return this.HasSettingScope(prop, typeof(UserScopedSettingAttribute));
        }

        /// <summary>
        /// Check the workstation scope
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        private bool IsWorkstationScoped(SettingsProperty prop)
        {
            return this.HasSettingScope(prop, typeof(WorkstationScopedSettingAttribute));
        }

        /// <summary>
        /// Check to see if there is some setting scope
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="attributeType"></param>
        /// <returns></returns>
        private bool HasSettingScope(SettingsProperty prop, Type attributeType)
        {
            // Every call validates all scope attributes, so a misdeclared property throws on first
            // read or write.
            bool isApp = prop.Attributes[typeof(ApplicationScopedSettingAttribute)] != null;
            bool isUser = prop.Attributes[typeof(UserScopedSettingAttribute)] != null;
            bool isWork = prop.Attributes[typeof(WorkstationScopedSettingAttribute)] != null;


            // Workstation combined with either other scope is not rejected; such a property
            // matches both checks.
            if (isUser && isApp)
                throw new Exception("Can't mark a setting as User and Application-scoped: " + prop.Name);

            // A property with no scope attribute at all throws here.
            if (!isUser && !isApp && !isWork)
                throw new Exception("Must mark a setting as User or Application-scoped or Workstation: " + prop.Name);

            if (attributeType == typeof(ApplicationScopedSettingAttribute))
                return isApp;

            if (attributeType == typeof(UserScopedSettingAttribute))
                return isUser;

            if (attributeType == typeof(WorkstationScopedSettingAttribute))
                return isWork;

            return false;
        }

        /// <summary>
        /// Returns the version number
        /// </summary>
        /// <returns></returns>
        private string GetCurrentVersionNumber()
        {
            return "1"; //fixed version
        }

        /// <summary>
        /// Return previous version settings - we dont have them in this architecture
        /// </summary>
        /// <param name="context"></param>
        /// <param name="prop"></param>
        /// <returns></returns>
        public SettingsPropertyValue GetPreviousVersion(SettingsContext context, SettingsProperty prop)
        {
            // Previous values are always null, as stored settings are not versioned.
            return new SettingsPropertyValue(prop) { PropertyValue = null };
        }

        /// <summary>
        /// Reset all settings - just deletes everything from the database
        /// </summary>
        /// <param name="context"></param>
        public void Reset(SettingsContext context)
        {
            try
            {
                // Deletes every stored row, including workstation rows of other ApplicationIDs, and
                // the cache of them, so the reload that follows gives the defaults.
                this.dal.DeleteAll();
                this.LoadAllData();
            }
            catch (ArgumentException) { }
        }

        /// <summary>
        /// Upgrade - one method that works together with the GetPreviousVersion
        /// Not in our case
        /// </summary>
        /// <param name="context"></param>
        /// <param name="properties"></param>
        public void Upgrade(SettingsContext context, SettingsPropertyCollection properties)
        { }

        #endregion
    }
}
