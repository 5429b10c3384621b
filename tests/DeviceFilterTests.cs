/*
 * xUnit tests that drive the shared DeviceFilter instance against the conf files shipped next to
 * the test assembly and a PostgreSQL database. The static constructor lays a fresh temporary
 * install folder and fills Settings before any test reads DeviceFilter.Instance. The tests check
 * rule loading, reloading after the rules file is swapped on disk, rule choice for alerts, assets
 * and asset overviews, and diagnostic lookups by type, model and event source. Tests that change
 * the rules file or the asset_overview table put them back in finally blocks, so later tests see
 * the shipped state.
 */
namespace Torritix.Services.Ph.Ome.DeviceFiltering.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Npgsql;
    using Torritix.Services.PHome.Objects.Persistable;
    using Torritix.Services.PHome.Setting;
    using Torritix.Services.PHome.SharedLibrary;
    using Xunit;

    /// <summary>
    /// DeviceFilter is one instance for the whole run: the folder is laid once with the shipped
    /// conf/ files, and the tests of this one class run one after another.
    /// </summary>
    public class DeviceFilterTests
    {
        /// <summary>
        /// Event sources that the assertions below expect to select the Server rule and the MD
        /// Storage rule.
        /// </summary>
        private const string SERVER_SOURCE = "1.3.6.1.4.1.55555.1";
        private const string STORAGE_SOURCE = "1.3.6.1.4.1.55555.3";
        /// <summary>
        /// Conf folder of the temporary install, used by the test that swaps the rules file.
        /// </summary>
        private static readonly string ourConfDir;

        /// <summary>
        /// Runs once, before the first test, so Settings is filled before DeviceFilter.Instance is
        /// first touched; a new Guid keeps the folders of separate runs apart.
        /// </summary>
        static DeviceFilterTests()
        {
            string installDir = Path.Combine(Path.GetTempPath(), "devicefilter-" + Guid.NewGuid());
            ourConfDir = Path.Combine(installDir, "conf");
            Directory.CreateDirectory(ourConfDir);
            // File.Copy does not overwrite, which suits this folder because it has just been
            // created empty.
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf")))
            {
                File.Copy(file, Path.Combine(ourConfDir, Path.GetFileName(file)));
            }

            Settings.GetInstance().InstallDir = installDir;
            // DEVICEFILTER_DB overrides the local default connection string, as in the example
            // program.
            Settings.GetInstance().ConnectionString = Environment.GetEnvironmentVariable("DEVICEFILTER_DB")
                ?? "Host=localhost;Username=postgres;Password=postgres;Database=devicefilter";
        }

        /// <summary>
        /// Every test reads the same object, so a change made by one test is visible to the next.
        /// </summary>
        private static DeviceFilter Filter
        {
            get { return DeviceFilter.Instance; }
        }

        [Fact]
        public void LoadsRulesAndOemMapOnFirstUse()
        {
            // Expects all seven rule names in exactly this order, and two system id mappings.
            Assert.Equal(
                new[] { "Server", "Switch", "MD Storage", "NAS", "EqualLogic", "Chassis", "OEM" },
                Filter.DeviceFilters.Select(d => d.Name));
            Assert.Equal(new[] { "0A1B", "0C2D" }, Filter.sysIdGenMapper.Select(m => m.SystemId));
        }

        [Fact]
        public void ReloadsRulesWhenFileIsReplaced()
        {
            string rules = Path.Combine(ourConfDir, DeviceFilter.DEVICEFILTERS);
            // Kept so the finally block can restore the shipped rules.
            string original = File.ReadAllText(rules);
            try
            {
                // Only a type name changes, so the rule count must stay at seven after the reload.
                ReplaceRules(original.Replace("<Type>Chassis</Type>", "<Type>Enclosure</Type>"));
                // The reload is not immediate, so the test polls for the new type instead of
                // checking once.
                Assert.True(WaitFor(() => Filter.DeviceTypes.Contains("Enclosure")));
                Assert.Equal(7, Filter.DeviceFilters.Count);
            }
            finally
            {
                // Restores the file and waits for Chassis to return, so later tests do not see the
                // renamed type.
                ReplaceRules(original);
                Assert.True(WaitFor(() => Filter.DeviceTypes.Contains("Chassis")));
            }
        }

        [Fact]
        public void DeviceTypesListsEachTypeOnceSorted()
        {
            // Seven rules reduce to four distinct types, which are expected in sorted order.
            Assert.Equal(new[] { "Chassis", "Networking", "Server", "Storage" }, Filter.DeviceTypes);
        }

        [Fact]
        public void AlertOfKnownFamilyGetsRuleOfItsEnterpriseOid()
        {
            PhoneHomeAlertsResult alert = new PhoneHomeAlertsResult { OS = "Windows Server 2019", EnterpriseOID = STORAGE_SOURCE };

            Assert.Equal("MD Storage", Filter.IsSupported(alert).Name);
        }

        [Fact]
        public void AlertFamilyDetection()
        {
            // Each of these alerts sets a single signal (OS name, iDRAC flag, device type or
            // model), and every one is expected to get the Server rule.
            PhoneHomeAlertsResult[] known =
            {
                new PhoneHomeAlertsResult { OS = "VMware ESXi 7" },
                new PhoneHomeAlertsResult { OS = "Red Hat Enterprise Linux" },
                new PhoneHomeAlertsResult { OS = "Solaris", isIDrac = true },
                new PhoneHomeAlertsResult { isIDrac = true },
                new PhoneHomeAlertsResult { DeviceType = DeviceType.NETWORKINGSWITCH },
                new PhoneHomeAlertsResult { Model = "MD3200i" },
                new PhoneHomeAlertsResult { Model = "Wembley" },
                new PhoneHomeAlertsResult { DeviceType = DeviceType.EQUALLOGIC },
                new PhoneHomeAlertsResult { DeviceType = DeviceType.EQUALLOGIC_PA },
                new PhoneHomeAlertsResult { Model = "SCv2000" },
                new PhoneHomeAlertsResult { Model = "PowerEdge M1000e" },
                new PhoneHomeAlertsResult { Model = "PowerEdge VRTX" },
                new PhoneHomeAlertsResult { Model = "PowerEdge FX2s" },
            };
            // Expected to get no rule even with the server source; the second entry shows that a
            // Solaris OS combined with a known model and type is not enough.
            PhoneHomeAlertsResult[] unknown =
            {
                new PhoneHomeAlertsResult { OS = "windows 10" },
                new PhoneHomeAlertsResult { OS = "Solaris", Model = "MD3200i", DeviceType = DeviceType.EQUALLOGIC },
                new PhoneHomeAlertsResult { Model = "Rack Server R7" },
            };

            foreach (PhoneHomeAlertsResult alert in known)
            {
                // The same source for every alert, so only the family signals differ between
                // cases.
                alert.EnterpriseOID = SERVER_SOURCE;
                Assert.Equal("Server", Filter.IsSupported(alert)?.Name);
            }

            foreach (PhoneHomeAlertsResult alert in unknown)
            {
                alert.EnterpriseOID = SERVER_SOURCE;
                Assert.Null(Filter.IsSupported(alert));
            }

            // An alert with the iDRAC flag but a null EnterpriseOID is expected to get no rule.
            Assert.Null(Filter.IsSupported(new PhoneHomeAlertsResult { isIDrac = true, EnterpriseOID = null }));
        }

        [Fact]
        public void AssetOfKnownFamilyGetsRuleOfItsModel()
        {
            PhoneHomeAssetsResult asset = new PhoneHomeAssetsResult { OS = "Windows Server 2019", Model = "Rack Server R7", DeviceTypeId = 1 };

            Assert.Equal("Server", Filter.IsSupported(asset).Name);
        }

        [Fact]
        public void AssetBranches()
        {
            // Type id 8 with the NASAPPLIANCE type gets the NAS rule even though the model is a
            // server model.
            Assert.Equal("NAS", Filter.IsSupported(new PhoneHomeAssetsResult { DeviceTypeId = 8, DeviceType = DeviceType.NASAPPLIANCE, Model = "Rack Server R7" })?.Name);
            // Type id 8 without the NAS type gets no rule, even with the mapped system id 0A1B.
            Assert.Null(Filter.IsSupported(new PhoneHomeAssetsResult { DeviceTypeId = 8, SystemId = "0A1B" }));
            // An iDRAC asset with a model but no type id, or with type id 1 but no model, gets no
            // rule.
            Assert.Null(Filter.IsSupported(new PhoneHomeAssetsResult { isIDrac = true, Model = "Rack Server R7" }));
            Assert.Null(Filter.IsSupported(new PhoneHomeAssetsResult { isIDrac = true, DeviceTypeId = 1 }));
            // Type id 1 and a model without a system id give null; adding the mapped system id
            // 0C2D gives the OEM rule.
            Assert.Null(Filter.IsSupported(new PhoneHomeAssetsResult { Model = "Rack Server R7", DeviceTypeId = 1 }));
            Assert.Equal("OEM", Filter.IsSupported(new PhoneHomeAssetsResult { Model = "Rack Server R7", DeviceTypeId = 1, SystemId = "0C2D" })?.Name);
            // Type id 4 on its own is enough for the OEM rule.
            Assert.Equal("OEM", Filter.IsSupported(new PhoneHomeAssetsResult { DeviceTypeId = 4 })?.Name);
        }

        [Fact]
        public void AssetOverviewGetsRuleOfItsEventSource()
        {
            Assert.Equal("EqualLogic", Filter.IsSupported(new AssetOverview { EventSource = "1.3.6.1.4.1.55555.4" }).Name);
        }

        [Fact]
        public void DiagnosticForTypeIsFirstRuleWithThatType()
        {
            // Several rules may share the diagnostic type TechSupport; the first of them in the
            // rules file is expected.
            Assert.Equal("Switch", Filter.GetDiagnosticForType("TechSupport").Name);
        }

        [Fact]
        public void DiagnosticForModelByExpressionElseByStoredToolType()
        {
            // These models are expected to be matched by the rules themselves, with no stored
            // overview.
            Assert.Equal(new[] { "MD Storage" }, Filter.GetDiagnosticsForModel("MD3200i").Select(d => d.Name));
            Assert.Equal("Chassis", Filter.GetDiagnosticForModel("PowerEdge VRTX").Name);
            try
            {
                // These rows leave event_source null. DSET is expected to map to the Server rule,
                // Lasso to no rule, and a model with no stored row to null.
                StoreOverview("Contoso X1", "DSET");
                StoreOverview("Contoso X2", "Lasso");
                Assert.Equal("Server", Filter.GetDiagnosticForModel("Contoso X1")?.Name);
                Assert.Null(Filter.GetDiagnosticForModel("Contoso X2"));
                Assert.Null(Filter.GetDiagnosticForModel("Contoso X3"));
            }
            finally
            {
                // In LIKE, "_" matches a single character, so "Contoso X_" removes both Contoso X1
                // and Contoso X2.
                Execute("DELETE FROM asset_overview WHERE device_model LIKE @model", "Contoso X_");
            }
        }

        [Fact]
        public void DiagnosticForEventSourceAndModel()
        {
            // The storage source is expected to match two rules, in this order.
            Assert.Equal(new[] { "MD Storage", "NAS" }, Filter.GetDiagnosticsForEventSource(STORAGE_SOURCE).Select(d => d.Name));
            // The model is the same, but the server source gives Server and an unknown source
            // gives Chassis, so the source is expected to be weighed first.
            Assert.Equal("Server", Filter.GetDiagnosticForEventSourceAndModel(SERVER_SOURCE, "PowerEdge VRTX").Name);
            Assert.Equal("NAS", Filter.GetDiagnosticForEventSourceAndModel(STORAGE_SOURCE, "NASAppliance 1").Name);
            Assert.Equal("Chassis", Filter.GetDiagnosticForEventSourceAndModel("1.3.6.1.4.1.1", "PowerEdge VRTX").Name);
        }

        /// <summary>
        /// The text is written to a sibling .new file and then swapped in with File.Replace, so a
        /// reader never sees a partly written rules file; passing null means no backup is kept.
        /// </summary>
        private static void ReplaceRules(string text)
        {
            string rules = Path.Combine(ourConfDir, DeviceFilter.DEVICEFILTERS);
            File.WriteAllText(rules + ".new", text);
            File.Replace(rules + ".new", rules, null);
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about ten seconds, then checks once more, so it returns
        /// false only if the condition still fails after the timeout.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            return condition();
        }

        private static void StoreOverview(string model, string tool)
        {
            Execute("INSERT INTO asset_overview (device_model, diags_tool_type) VALUES (@model, @tool)", model, tool);
        }

        private static void Execute(string sql, string model, string tool = null)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(Settings.GetInstance().ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("model", model);
                if (tool != null)
                {
                    command.Parameters.AddWithValue("tool", tool);
                }

                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
