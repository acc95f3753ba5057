/*
 * Accepts a certificate only if an entry in the local machine Root store matches its thumbprint,
 * serial number and subject name, and that entry passes Verify. Any other case throws
 * SecurityTokenValidationException.
 */
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;
using System;

namespace CYLEDEX
{
    internal class DPWGX509CertificateValidator : X509CertificateValidator
    {
        public DPWGX509CertificateValidator()
        {
        }

        public override void Validate(X509Certificate2 Cert)
        {
            if (Cert == null) throw new ArgumentNullException("Supplied Certificate is null");

            X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            // With OpenExistingOnly, Open fails instead of creating the store if it is absent.
            store.Open(OpenFlags.OpenExistingOnly);

            //look for certificate in Trusted Root

            foreach (X509Certificate2 cert in store.Certificates)
            {
                if (cert.Thumbprint == Cert.Thumbprint && cert.SerialNumber == Cert.SerialNumber && cert.SubjectName.Name == Cert.SubjectName.Name)
                {
                    // The first matching entry decides the result: if its chain check under the
                    // default policy fails, the certificate is rejected without looking at later
                    // entries.
                    if (!cert.Verify())
                    {
                        throw new SecurityTokenValidationException("Unable to verify certificate!");
                    }
                    else
                        return;
                }
            }
            throw new SecurityTokenValidationException("Certificate not found in Root Store");
        }
    }
}
