using System.Security.Permissions;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;

using LizardTech.LidarSDK;

namespace MG4ArcGIS
{
    #region interface definitions

    /// <summary>
    /// Defines methods that are required by the product to handle license and unlicensed actions.
    /// </summary>
    public interface ILicenseManager
    {
        /// <summary>
        /// Must be called before IsLicensed is read; Shutdown releases whatever Initialize set up.
        /// </summary>
        void Initialize();
        void Shutdown();
        bool IsLicensed { get; }
    }

    /// <summary>
    /// Defines methods that are required by the data source to handle licensed product selection and unlicensed actions.
    /// </summary>
    public interface ILicensedProducts
    {
        void Initialize();
        void Shutdown();
        bool IsLicensed { get; }
        /// <summary>
        /// The product code that the license check succeeded with.
        /// </summary>
        ESRI.ArcGIS.esriSystem.esriLicenseProductCode LicensedProduct { get; }
    }
    #endregion
}
