/*
 * Record pairing a SystemId with a Generation, deserialized as a list and searched by SystemId.
 */
namespace Torritix.Services.Ph.Ome.DeviceFiltering
{
    using System;

    [Serializable]
    public class SysIdGenMapper
    {
        public virtual string SystemId { get; set; }

        public virtual string Generation { get; set; }

        public SysIdGenMapper()
        {
        }
    }
}
