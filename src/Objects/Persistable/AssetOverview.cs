namespace Torritix.Services.PHome.Objects.Persistable
{
    using System;

    /// <summary>
    /// A stored overview of an asset: where its events come from and which diagnostics tool it
    /// takes.
    /// </summary>
    [Serializable]
    public class AssetOverview
    {
        public virtual string EventSource { get; set; }

        public virtual string DiagsToolType { get; set; }

        public AssetOverview()
        {
        }
    }
}
