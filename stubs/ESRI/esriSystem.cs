// Stand-in for ArcObjects' runtime binding and licensing (ESRI.ArcGIS, ESRI.ArcGIS.esriSystem), with only
// what 003_PublishTbx calls. It stands for the licence server, which always refuses.
using System.Collections.Generic;

namespace ESRI.ArcGIS
{
    public enum ProductCode
    {
        Server
    }

    public static class RuntimeManager
    {
        /// <summary>
        /// There is no ArcGIS runtime to bind to here.
        /// </summary>
        public static void Bind(ProductCode product)
        {
        }
    }
}

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriLicenseProductCode
    {
        esriLicenseProductCodeArcServer
    }

    public enum esriLicenseStatus
    {
        esriLicenseAvailable,
        esriLicenseNotLicensed
    }

    public interface IAoInitialize
    {
        esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode);
        void Shutdown();
    }

    public sealed class AoInitializeClass : IAoInitialize
    {
        /// <summary>
        /// No licence is ever available from this stand-in.
        /// </summary>
        public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode)
        {
            return esriLicenseStatus.esriLicenseNotLicensed;
        }

        public void Shutdown()
        {
        }
    }

    public interface IPropertySet
    {
        void SetProperty(string name, object value);
    }

    public class PropertySet : IPropertySet
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public void SetProperty(string name, object value)
        {
            _properties[name] = value;
        }
    }
}
