namespace Torritix.Services.Ph.Ome.Persistence
{
    using System.Collections.Generic;
    using Npgsql;
    using Torritix.Services.PHome.Objects.Persistable;
    using Torritix.Services.PHome.Setting;

    /// <summary>
    /// Reads persisted objects from the service's PostgreSQL database (schema: asset_overview.sql),
    /// connecting with Settings.ConnectionString.
    /// </summary>
    public class PersistenceManager
    {
        private static PersistenceManager ourInstance = new PersistenceManager();

        public static PersistenceManager GetInstance()
        {
            return ourInstance;
        }

        /// <summary>
        /// Gets the stored asset overviews of a device model, or null when none is stored.
        /// </summary>
        public List<AssetOverview> GetAssetOverviewForDeviceModel(string model)
        {
            List<AssetOverview> overviews = new List<AssetOverview>();
            using (NpgsqlConnection connection = new NpgsqlConnection(Settings.GetInstance().ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand("SELECT event_source, diags_tool_type FROM asset_overview WHERE device_model = @model", connection))
            {
                command.Parameters.AddWithValue("model", model);
                connection.Open();
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        overviews.Add(new AssetOverview { EventSource = reader[0] as string, DiagsToolType = reader[1] as string });
                    }
                }
            }

            return overviews.Count > 0 ? overviews : null;
        }
    }
}
