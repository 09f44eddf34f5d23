/*
 * A certificate policy that accepts a server certificate only when the reported problem code is
 * zero, meaning that no validation error was reported.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Grouper.Network
{
    public class GrouperCertificatePolicy : ICertificatePolicy
    {
        public GrouperCertificatePolicy()
        {
        }

        public bool CheckValidationResult(
            ServicePoint sp,
            X509Certificate cert,
            WebRequest req,
            int problem)
        {
            return problem == 0;
        }
    }
}
