/*
 * Matches alerts, assets and asset overviews against device rules read from DeviceFilters.xml in
 * the install directory's conf folder, returning the first matching rule or null. One lazily
 * created instance loads those rules and a system-id list from SystemIdGenerationMapper.xml when
 * it is built. A file watcher reloads the rules whenever that file changes, is created or is
 * deleted. Alert and asset matching first derive a coarse model category from OS name, isIDrac
 * flag, device type and model text, and a non-empty category is required before event-source or
 * model-regex matching runs. Diagnostic lookups match by event source, diagnostic type or model
 * regex, and can fall back to the persisted asset overview for a model.
 */
namespace Torritix.Services.Ph.Ome.DeviceFiltering
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;
    using Torritix.Services.Ph.Ome.Persistence;
    using Torritix.Services.PHome.Log;
    using Torritix.Services.PHome.Objects.Persistable;
    using Torritix.Services.PHome.Setting;
    using Torritix.Services.PHome.SharedLibrary;

    /// <summary>
    /// The constructor reads both XML files, so building the instance needs InstallDir set and both
    /// files readable; an exception escapes from Instance and leaves ourInstance null, so the next
    /// access tries again.
    /// </summary>
    public class DeviceFilter
    {
        private const string POWERCONNECT_ETHERNET_DEVICE_MODEL = "PowerConnect";
        /// <summary>
        /// These model constants are compared as lowercase substrings of the asset model in
        /// GetSupportedDeviceModelForAsset, not as regexes.
        /// </summary>
        private const string MDSERIES_DEVICE_MODEL = "MD";
        private const string MDSERIES_WEMBLEY_DEVICE_MODEL = "WEMBLEY";
        private const string EQUALLOGIC_DEVICE_MODEL = "EQUALLOGIC";
        private const string NASAPPLIANCE_DEVICE_MODEL = "NASAppliance";
        private const string CMC_DEVICE_MODEL = "PowerEdge M1000e";
        private const string FX2_DEVICE_MODEL = "PowerEdge FX2";
        private const string PLASMA_DEVICE_MODEL = "PowerEdge VRTX";
        private const string COMPELLENT_DEVICE_MODEL = "Scv2000";

        /// <summary>
        /// Used both as the watcher's filter and as the file name appended to the conf path, so
        /// only events on this one file trigger a reload.
        /// </summary>
        public static readonly string DEVICEFILTERS = "DeviceFilters.xml";
        private static DeviceFilter ourInstance;
        private static Logger ourLogger = Logger.GetInstance();
        private static object ourInstanceLock = new object();
        /// <summary>
        /// Each load assigns a new list rather than editing the old one, so a caller already
        /// holding a reference keeps a complete list.
        /// </summary>
        private List<DevicesDevice> myDeviceFilters;
        /// <summary>
        /// Serializes LoadDeviceFilters between the constructor and watcher callbacks.
        /// </summary>
        private object myFilterLock = new object();

        /// <summary>
        /// A SystemId found here makes IsSupported for assets fall back to the rule named "OEM"
        /// when no other rule matched.
        /// </summary>
        public List<SysIdGenMapper> sysIdGenMapper;

        /// <summary>
        /// Prevents a default instance of the <see cref="DeviceFilter"/> class from being created.
        /// </summary>
        private DeviceFilter()
        {
            // Directory only, because FileSystemWatcher takes the directory and the file filter
            // separately; with InstallDir null this is null and no watcher is set up.
            string policyDir = GetDeviceFilterLocation(false);

            if (!string.IsNullOrWhiteSpace(policyDir))
            {
                FileSystemWatcher watcher = new FileSystemWatcher(policyDir, DEVICEFILTERS);
                watcher.Changed += new FileSystemEventHandler(FiltersChanged);
                watcher.Created += new FileSystemEventHandler(FiltersChanged);
                watcher.Deleted += new FileSystemEventHandler(FiltersChanged);
                watcher.EnableRaisingEvents = true;
            }

            LoadDeviceFilters();
            LoadOEMDeviceXml();
        }

        /// <summary>
        /// Gets a collection of device filters
        /// </summary>
        public List<DevicesDevice> DeviceFilters
        {
            // Stays null when InstallDir is null, because LoadDeviceFilters then skips reading.
            get { return myDeviceFilters; }
        }

        public List<string> DeviceTypes
        {
            get
            {
                var types = from devicesDevice in Instance.DeviceFilters
                            select devicesDevice.Type;

                // Duplicates are removed and the result sorted, so types "B", "A", "B" give ["A",
                // "B"].
                return types.Distinct().OrderBy(str => str).ToList();
            }
        }

        /// <summary>
        /// Gets the instance
        /// </summary>
        public static DeviceFilter Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner check stops
                // two threads that both saw null from each building one.
                if (ourInstance == null)
                {
                    lock (ourInstanceLock)
                    {
                        if (ourInstance == null)
                        {
                            ourInstance = new DeviceFilter();
                        }
                    }
                }

                return ourInstance;
            }
        }

        /// <summary>
        /// Any non-empty category passes the gate, including "UNKNOWN" from the exception path; the
        /// rule is then the first whose EventSource equals the enterprise OID ignoring case.
        /// </summary>
        public DevicesDevice IsSupported(PhoneHomeAlertsResult alert)
        {
            DevicesDevice device = null;
            string deviceModel = GetSupportedDeviceModelForAsset(alert.OS, alert.Model, alert.isIDrac, alert.DeviceType);
            if (!string.IsNullOrEmpty(deviceModel) && !string.IsNullOrWhiteSpace(alert.EnterpriseOID))
            {
                device = myDeviceFilters.Find(test => test.EventSource.Equals(alert.EnterpriseOID, StringComparison.CurrentCultureIgnoreCase));
            }

            return device;
        }

        /// <summary>
        /// Determines if the specified asset/snmp data is supported
        /// </summary>
        public DevicesDevice IsSupported(PhoneHomeAssetsResult asset)
        {
            DevicesDevice device = null;

            // Device type id 8 skips the category gate and matches the DeviceType's string form
            // against each rule's Expression regex; the first match in file order wins.
            if (asset != null && asset.DeviceTypeId != null && asset.DeviceTypeId == 8)
            {
                // Check for the NASAppliance devices by device type first.
                foreach (DevicesDevice filter in myDeviceFilters)
                {
                    if (Regex.IsMatch(Convert.ToString(asset.DeviceType), filter.Expression, RegexOptions.IgnoreCase))
                    {
                        device = filter;
                        break;
                    }
                }
            }
            else
            {
                string deviceModel = GetSupportedDeviceModelForAsset(asset.OS, asset.Model, asset.isIDrac, asset.DeviceType);
                // A blank category stops model matching here, but the OEM fallback below still
                // runs.
                if (!string.IsNullOrEmpty(deviceModel) && asset != null)
                {
                    // Check the mdSeries, EquallogicSeries, Powerconnect and CMC devices by device model
                    if (asset.DeviceTypeId != null && !string.IsNullOrWhiteSpace(asset.Model))
                    {
                        foreach (DevicesDevice filter in myDeviceFilters)
                        {
                            if (Regex.IsMatch(asset.Model, filter.Expression, RegexOptions.IgnoreCase))
                            {
                                device = filter;
                                break;
                            }
                        }
                    }
                }

                if (device == null)
                {
                    // Fallback when nothing matched: a SystemId in the mapper list or device type
                    // id 4 selects the rule whose Name is exactly "OEM", or null if the file has
                    // none.
                    if (sysIdGenMapper.Find(t => t.SystemId == asset.SystemId) != null
                        || (asset.DeviceTypeId != null && asset.DeviceTypeId == 4))
                    {
                        device = myDeviceFilters.Find(t => t.Name == "OEM");
                    }
                }
            }

            return device;
        }

        public DevicesDevice IsSupported(AssetOverview asset)
        {
            DevicesDevice device = null;

            // A blank event source returns null without scanning; otherwise the first rule whose
            // EventSource equals it, ignoring case, is returned.
            if (!string.IsNullOrWhiteSpace(asset.EventSource))
            {
                foreach (DevicesDevice filter in myDeviceFilters)
                {
                    if (filter.EventSource.Equals(asset.EventSource, StringComparison.CurrentCultureIgnoreCase))
                    {
                        device = filter;
                        break;
                    }
                }
            }

            return device;
        }

        public DevicesDevice GetDiagnosticForType(string type)
        {
            DevicesDevice device = null;

            foreach (DevicesDevice filter in myDeviceFilters)
            {
                // The rule's Diagnostic.Type is the regex pattern and the caller's type is the
                // input, so a pattern "abc" matches an input "xabcx".
                if (Regex.IsMatch(type, filter.Diagnostic.Type, RegexOptions.IgnoreCase))
                {
                    device = filter;
                    break;
                }
            }

            return device;
        }
        public List<DevicesDevice> GetDiagnosticsForModel(string model)
        {
            List<DevicesDevice> devices = new List<DevicesDevice>();
            foreach (DevicesDevice filter in myDeviceFilters)
            {
                if (Regex.IsMatch(model, filter.Expression, RegexOptions.IgnoreCase))
                {
                    devices.Add(filter);
                    // Stops at the first rule whose Expression matches, so the list holds zero or
                    // one rule.
                    break;
                }
            }

            return devices;
        }

        public DevicesDevice GetDiagnosticForModel(string model)
        {
            List<DevicesDevice> devices = GetDiagnosticsForModel(model);
            DevicesDevice device = null;
            if (devices != null && devices.Count > 0)
            {
                device = devices[0];
            }

            if (device != null) return device;

            // When no rule's regex matches the model, the persisted overview's diagnostics tool
            // decides; only "DSET", compared ignoring case, leads to the rule whose
            // Diagnostic.Type equals the stored string exactly.
            var assetOverviewForDeviceModel = PersistenceManager.GetInstance().GetAssetOverviewForDeviceModel(model);
            if (assetOverviewForDeviceModel != null)
            {
                var tool = assetOverviewForDeviceModel.FirstOrDefault().DiagsToolType;
                if (string.Equals(tool, "DSET", StringComparison.InvariantCultureIgnoreCase))
                {
                    return myDeviceFilters.Find(t => t.Diagnostic.Type == tool);
                }
            }

            return device;
        }

        public List<DevicesDevice> GetDiagnosticsForEventSource(string source)
        {
            // Returns an empty list, never null, when no rule has this source.
            return myDeviceFilters.FindAll(
                test => test.EventSource.Equals(source, StringComparison.CurrentCultureIgnoreCase));
        }

        public DevicesDevice GetDiagnosticForEventSourceAndModel(string source, string model)
        {
            DevicesDevice filter = null;
            List<DevicesDevice> filters = GetDiagnosticsForEventSource(source);


            if (filters != null && filters.Count > 0)
            {
                // Exactly one rule for the source is returned directly; when several rules share
                // the source, or none has it, the model decides through GetDiagnosticForModel.
                if (filters.Count > 1)
                {
                    filter = GetDiagnosticForModel(model);
                }
                else
                {
                    filter = filters[0];
                }
            }
            else
            {
                filter = GetDiagnosticForModel(model);
            }

            return filter;
        }

        /// <summary>
        /// InstallDir "X" gives "X\conf\" or, with the file name, "X\conf\DeviceFilters.xml"; a
        /// null InstallDir stays null.
        /// </summary>
        private static string GetDeviceFilterLocation(bool includeFilename = false)
        {
            string location = Settings.GetInstance().InstallDir;
            if (location != null)
            {
                location += @"\conf\";

                if (includeFilename)
                {
                    location += DEVICEFILTERS;
                }
            }

            return location;
        }

        private void LoadDeviceFilters()
        {
            lock (myFilterLock)
            {
                string filterFile = GetDeviceFilterLocation(true);

                ourLogger.LogEvent(this.GetType().Name, LogLevel.DEBUG, "Filter file: " + filterFile);

                if (!string.IsNullOrWhiteSpace(filterFile))
                {
                    ourLogger.LogEvent(this.GetType().Name, LogLevel.DEBUG, "Reading file.");
                    using (StreamReader reader = new StreamReader(filterFile))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Devices));
                        Devices deviceFilters = (Devices)serializer.Deserialize(reader);
                        // The field is assigned only after deserialization succeeds, so a failed
                        // read keeps the previous list. A file with no Device elements leaves
                        // Items null, and the List constructor then throws.
                        myDeviceFilters = new List<DevicesDevice>(deviceFilters.Items);
                    }
                }
            }
        }

        /// <summary>
        /// Static because it is wired as an event handler; it reloads through Instance under the
        /// same filter lock.
        /// </summary>
        private static void FiltersChanged(object sender, FileSystemEventArgs e)
        {
            ourLogger.LogEvent(typeof(DeviceFilter).Name, LogLevel.INFO, "Policy file changed, reloading policies...");
            // Runs on a watcher thread, where an uncaught exception ends the process. When the file
            // is deleted, locked or malformed, the rules loaded before stay in use.
            try
            {
                Instance.LoadDeviceFilters();
            }
            catch (Exception ex)
            {
                ourLogger.LogEvent(typeof(DeviceFilter).Name, LogLevel.ERROR, "Error while reloading policies : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns "" when nothing matches and "UNKNOWN" on an exception; callers only test for
        /// non-empty. Example: OS null, isIDrac false, not a switch, model "ABC-MD1" contains "md"
        /// and gives "MDSeries".
        /// </summary>
        private string GetSupportedDeviceModelForAsset(string OSName, string model, bool isIDrac, DeviceType assetDeviceType)
        {
            String supportedModel = string.Empty;
            Match windowsMatch = null;
            Match esxMatch = null;
            Match linuxMatch = null;

            try
            {
                if (!string.IsNullOrEmpty(OSName))
                {
                    // These patterns are case-sensitive and tested in order, so an OS name
                    // matching two of them takes the first category; isIDrac then overrides
                    // whatever was chosen.
                    Regex windows = new Regex(".*Windows.*");
                    windowsMatch = windows.Match(OSName);

                    Regex esx = new Regex(".*ESX.*");
                    esxMatch = esx.Match(OSName);

                    Regex linux = new Regex(".*Linux.*");
                    linuxMatch = linux.Match(OSName);

                    if (windowsMatch != null && windowsMatch.Success)
                    {
                        supportedModel = "Windows";
                    }
                    else if (esxMatch != null && esxMatch.Success)
                    {
                        supportedModel = "VM";
                    }
                    else if (linuxMatch != null && linuxMatch.Success)
                    {
                        supportedModel = "Linux";
                    }

                    //Overriding the if the device has iDrac irrespective of OS installed on it.
                    if (isIDrac)
                    {
                        supportedModel = "IDrac7";
                    }
                }
                else
                {
                    // iDrac from OS installed and iDrac without OS installed.
                    if (isIDrac)
                    {
                        supportedModel = "IDrac7";
                    }
                    else if (assetDeviceType == DeviceType.NETWORKINGSWITCH)
                    {
                        supportedModel = "TorritixNetworking";
                    }
                    else if (model != null && (model.ToLower().Contains(MDSERIES_DEVICE_MODEL.ToLower()) || model.ToLower().Contains(MDSERIES_WEMBLEY_DEVICE_MODEL.ToLower())))
                    {
                        supportedModel = "MDSeries";
                    }
                    else if (assetDeviceType == DeviceType.EQUALLOGIC || assetDeviceType == DeviceType.EQUALLOGIC_PA)
                    {
                        supportedModel = EQUALLOGIC_DEVICE_MODEL;
                    }
                    else if (model != null && model.ToLower().Contains(COMPELLENT_DEVICE_MODEL.ToLower()))
                    {
                        supportedModel = "Compellent";
                    }
                    else if (model != null && (model.ToLower().Contains(CMC_DEVICE_MODEL.ToLower()) || model.ToLower().Contains(PLASMA_DEVICE_MODEL.ToLower()) || model.ToLower().Contains(FX2_DEVICE_MODEL.ToLower())))
                    {
                        supportedModel = "CMC";
                    }
                }
            }
            catch (Exception e)
            {
                ourLogger.LogEvent(this.GetType().Name, LogLevel.ERROR, "Error while getting the device model : " + e.Message);
                supportedModel = "UNKNOWN";
            }
            return supportedModel;
        }

        /// <summary>
        /// True only when the warranty group is present and the new Windows OS group is absent.
        /// </summary>
        private bool IsIdracDevice(IList<DeviceGroup> deviceGroups)
        {
            List<DeviceGroup> list = (List<DeviceGroup>)deviceGroups;
            DeviceGroup warrantyGroup = list.Find(item => item.Id == (int)IdentityType.WARRANTY);
            DeviceGroup windowsServerGrouping = list.Find(item => item.Id == (int)IdentityType.WINDOWS_OS_NEW);

            if (null != warrantyGroup && null == windowsServerGrouping)
            {
                return true;
            }
            return false;
        }

        private void LoadOEMDeviceXml()
        {
            // This path is built directly rather than through GetDeviceFilterLocation and is not
            // watched, so the mapper list is read once per instance.
            string OEMDevicesXmlPath = Settings.GetInstance().InstallDir + @"\conf\SystemIdGenerationMapper.xml";

            XmlSerializer serializer = new XmlSerializer(typeof(List<SysIdGenMapper>));
            // FileShare.None makes other attempts to open the file fail while it is being read.
            using (Stream readStream = new FileStream(OEMDevicesXmlPath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                sysIdGenMapper = (List<SysIdGenMapper>)serializer.Deserialize(readStream);
            }
        }
    }
}
