/*
 * A thin wrapper that creates the ArcObjects license initializer and passes Initialize, IsLicensed
 * and Shutdown through to LicensedProducts. LicensedProducts picks the product at the time this
 * object is constructed.
 */
using ESRI.ArcGIS.esriSystem;

namespace MG4ArcGIS
{
    /* Manages ArcGIS software license */
    public class LicenseManager : ILicenseManager
    {
        ILicensedProducts _licensedProducts;

        public LicenseManager()
        {
            IAoInitialize aoInitialize = new AoInitializeClass();
            _licensedProducts = new LicensedProducts(aoInitialize);
        }

        public void Initialize()
        {
            _licensedProducts.Initialize();
        }

        public bool IsLicensed
        {
            get
            {
                return _licensedProducts.IsLicensed;
            }
        }

        public void Shutdown()
        {
            _licensedProducts.Shutdown();
        }
    }
}
