namespace JalriTix.Utils.Version
{
    /// <summary>
    /// The product type of a Windows installation, as GetVersionEx reports it (wProductType)
    /// </summary>
    public enum ProductType
    {
        Workstation = 1,
        DomainController = 2,
        Server = 3
    }

    /// <summary>
    /// Version numbers, service pack and product type of an operating system
    /// </summary>
    public class OSVersionInfo
    {
        public OSVersionInfo()
        {
        }

        public OSVersionInfo(int majorVersion, int minorVersion, int servicePackMajor, ProductType productType, string servicePack)
        {
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            ServicePackMajor = servicePackMajor;
            ProductType = productType;
            ServicePack = servicePack;
        }

        public int MajorVersion { get; }

        public int MinorVersion { get; }

        public int ServicePackMajor { get; }

        public ProductType ProductType { get; }

        /// <summary>
        /// The service pack text (szCSDVersion), null if unknown
        /// </summary>
        public string ServicePack { get; }
    }

    public partial class OperatingSystemVersion
    {
        public OperatingSystemVersion()
        {
        }

        public OperatingSystemVersion(int majorVersion, int minorVersion, int servicePackMajor, ProductType productType, string servicePack)
            : base(majorVersion, minorVersion, servicePackMajor, productType, servicePack)
        {
        }
    }
}
