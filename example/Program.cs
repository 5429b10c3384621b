namespace Torritix.Services.Ph.Ome.DeviceFiltering.Example
{
    using System;
    using Torritix.Services.PHome.Setting;

    /// <summary>
    /// Does the part of the service that loads the library: sets the settings (InstallDir is the
    /// current folder, the database comes from DEVICEFILTER_DB), prints the device types and, for
    /// each model on the command line, the rule that GetDiagnosticForModel picks.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            Settings.GetInstance().InstallDir = Environment.CurrentDirectory;
            Settings.GetInstance().ConnectionString = Environment.GetEnvironmentVariable("DEVICEFILTER_DB")
                ?? "Host=localhost;Username=postgres;Password=postgres;Database=devicefilter";

            Console.WriteLine("Device types: " + string.Join(", ", DeviceFilter.Instance.DeviceTypes));
            foreach (string model in args)
            {
                DevicesDevice device = DeviceFilter.Instance.GetDiagnosticForModel(model);
                Console.WriteLine(device == null
                    ? model + ": no rule"
                    : model + ": rule " + device.Name + ", diagnostic " + device.Diagnostic.Type);
            }
        }
    }
}
