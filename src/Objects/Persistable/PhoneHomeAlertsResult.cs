namespace Torritix.Services.PHome.Objects.Persistable
{
    using System;
    using Torritix.Services.PHome.SharedLibrary;

    /// <summary>
    /// An alert that a device sent, with the device it came from.
    /// </summary>
    [Serializable]
    public class PhoneHomeAlertsResult
    {
        public virtual string OS { get; set; }

        public virtual string Model { get; set; }

        public virtual bool isIDrac { get; set; }

        public virtual DeviceType DeviceType { get; set; }

        public virtual string EnterpriseOID { get; set; }

        public PhoneHomeAlertsResult()
        {
        }
    }
}
