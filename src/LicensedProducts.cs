/*
 * Chooses an available ArcGIS product license when constructed, then checks it out or releases it
 * on request. The constructor tries products from Advanced down to Engine and stores the first one
 * reported available. Initialize checks out that product and Shutdown releases it. Construction
 * throws a GPException if no product is available, so an instance exists only when one was found.
 */
using ESRI.ArcGIS.esriSystem;

namespace MG4ArcGIS
{
    public class LicensedProducts : ILicensedProducts
    {
        private IAoInitialize _aoInitialize;
        private esriLicenseProductCode _licensedProduct;

        public LicensedProducts(IAoInitialize aoInitialize)
        {
            ValidateAoInitialize(aoInitialize);

            _aoInitialize = aoInitialize;
            _licensedProduct = GetLicensedProduct();
        }

        private void ValidateAoInitialize(IAoInitialize aoInitialize)
        {
            if (aoInitialize == null)
            {
                throw new GPException(
                        GPExceptionSeverity.Error,
                        "Unable To Initialize Licensed Products. AoInitialize Is Null.");
            }
        }

        private esriLicenseProductCode GetLicensedProduct()
        {
            esriLicenseProductCode licensedProduct;

            // The order of these checks sets the preference: Advanced, Standard, Basic,
            // EngineGeoDB, Engine. With Standard and Engine both available, Standard is chosen.
            if (HasLicense(esriLicenseProductCode.esriLicenseProductCodeAdvanced))
            {
                licensedProduct = esriLicenseProductCode.esriLicenseProductCodeAdvanced;
            }
            else if (HasLicense(esriLicenseProductCode.esriLicenseProductCodeStandard))
            {
                licensedProduct = esriLicenseProductCode.esriLicenseProductCodeStandard;
            }
            else if (HasLicense(esriLicenseProductCode.esriLicenseProductCodeBasic))
            {
                licensedProduct = esriLicenseProductCode.esriLicenseProductCodeBasic;
            }
            else if (HasLicense(esriLicenseProductCode.esriLicenseProductCodeEngineGeoDB))
            {
                licensedProduct = esriLicenseProductCode.esriLicenseProductCodeEngineGeoDB;
            }
            else if (HasLicense(esriLicenseProductCode.esriLicenseProductCodeEngine))
            {
                licensedProduct = esriLicenseProductCode.esriLicenseProductCodeEngine;
            }
            else
            {
                throw new GPException(
                        GPExceptionSeverity.Error,
                        "Unable To Initialize Licensed Products. Product License Not Found.");
            }

            return licensedProduct;
        }

        /** Public Properties */

        public esriLicenseProductCode LicensedProduct
        {
            get
            {
                return _licensedProduct;
            }
        }

        private bool HasLicense(esriLicenseProductCode licensedProduct)
        {
            // Only esriLicenseAvailable counts as having the license; any other status is treated
            // as no license.
            return _aoInitialize.IsProductCodeAvailable(licensedProduct) == esriLicenseStatus.esriLicenseAvailable;
        }

        public void Initialize()
        {
            InitializeLicense(_licensedProduct);
        }

        private void InitializeLicense(esriLicenseProductCode licensedProduct)
        {
            _aoInitialize.Initialize(licensedProduct);
        }

        public bool IsLicensed
        {
            get
            {
                // An instance exists only if the constructor found a product, so this returns true
                // whenever it can be reached.
                return true;
            }
        }

        public void Shutdown()
        {
            _aoInitialize.Shutdown();
        }
    }
}
