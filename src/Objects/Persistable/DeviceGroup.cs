namespace Torritix.Services.PHome.Objects.Persistable
{
    using System;

    /// <summary>
    /// A group a device belongs to, identified by an IdentityType value.
    /// </summary>
    [Serializable]
    public class DeviceGroup
    {
        public virtual int Id { get; set; }

        public DeviceGroup()
        {
        }
    }
}
