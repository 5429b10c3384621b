/*
 * Data holder for one asset result, filled property by property through the public parameterless
 * constructor and the settable properties.
 */
namespace Torritix.Services.PHome.Objects.Persistable
{
    using System;
    using Torritix.Services.PHome.SharedLibrary;

    /// <summary>
    /// A discovered device (asset) as its inventory reported it.
    /// </summary>
    [Serializable]
    public class PhoneHomeAssetsResult
    {
        public virtual string OS { get; set; }

        public virtual string Model { get; set; }

        public virtual bool isIDrac { get; set; }

        public virtual DeviceType DeviceType { get; set; }

        /// <summary>
        /// Nullable, so an asset may carry no numeric type id; it is separate from the DeviceType
        /// enum.
        /// </summary>
        public virtual int? DeviceTypeId { get; set; }

        public virtual string SystemId { get; set; }

        public PhoneHomeAssetsResult()
        {
        }
    }
}
