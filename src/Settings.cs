/*
 * Reads entertainment settings from the shared data cache once, in the constructor, and exposes
 * them as read-only properties. Setting rows are matched by name, and a value that cannot be
 * converted stops the load; the exception is published and the constructor completes. Camera URLs
 * are not copied but looked up in the dataset on each call.
 */
using System;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.DataCaching;
using System.Data;
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    public class Settings
    {
        private EntertainmentSettingsData _settingsDataStore;
        /// <summary>
        /// Kept as 500 unless an UpdateTime row supplies another value.
        /// </summary>
        private int _updateTimerInterval=500;
        private string _irFlasherHostIPAddress=string.Empty;
        private int _irFlasherHostPortNumber;
        private string _useNewForms=string.Empty;

        public Settings()
        {
            // Get data store for settings.
            _settingsDataStore = DataCache.Instance.GetDataSet(typeof(EntertainmentSettingsData)) as EntertainmentSettingsData;

            // A failed parse is published and swallowed, so settings read before the failure keep
            // their loaded values and later ones keep their defaults.
            try
            {
                LoadSettingsDataProperties();
            }
            catch (Exception exception)
            {
                ExceptionManager.Publish(exception);
            }
        }

        public int UpdateTimerInterval 
        {
            get
            {
                return _updateTimerInterval;
            }
        }

        public string IRFlasherHostIPAddress
        {
            get
            {
                return _irFlasherHostIPAddress;
            }
        }

        public int IRFlasherHostPortNumber
        {
            get
            {
                return _irFlasherHostPortNumber;
            }
        }

        public string ReturnURLForCameraFriendlyName(string cameraFriendlyName)
        {
            string cameraURL = string.Empty;
            // Rows.Find searches by primary key using the friendly name; an unknown name yields an
            // empty string, not null.
            DataRow cameraURLRow = _settingsDataStore.ConfiguredCameraURLs.Rows.Find(cameraFriendlyName);
            if (cameraURLRow != null)
            {
                cameraURL = ((EntertainmentSettingsData.ConfiguredCameraURLsRow)cameraURLRow).CameraURL;
            }

            return cameraURL;
        }

        public string UseNewForms
        {
            get
            {
                return _useNewForms;
            }
        }

        private void LoadSettingsDataProperties()
        {
            // The lock is taken on the shared dataset instance, so other code locking the same
            // object cannot run alongside this loop.
            lock (_settingsDataStore)
            {
                foreach (DataRow row in _settingsDataStore.Settings.Rows)
                {
                    EntertainmentSettingsData.SettingsRow settingRow = (EntertainmentSettingsData.SettingsRow)row;
                    // Names are matched case-sensitively and unknown names are ignored; if a name
                    // appears twice, the last row read wins.
                    switch (settingRow.SettingName)
                    {
                        case "UpdateTime":
                            // int.Parse throws on non-numeric text, which ends the whole load in
                            // the constructor's catch.
                            _updateTimerInterval = int.Parse(settingRow.SettingValue);
                            break;
                        case "IRFlasherHostIPAddress":
                            _irFlasherHostIPAddress = settingRow.SettingValue;
                            break;
                        case "IRFlasherHostPortNumber":
                            // The port stays 0 when no IRFlasherHostPortNumber row exists.
                            _irFlasherHostPortNumber = int.Parse(settingRow.SettingValue);
                            break;
                        case "UseNewForms":
                            _useNewForms = settingRow.SettingValue;
                            break;
                    }
                }
            }
        }
    }
}
