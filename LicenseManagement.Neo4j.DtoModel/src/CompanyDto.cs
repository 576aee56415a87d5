using System.Net;

namespace LicenseManagement.Neo4j.DtoModel
{
    /// <summary>
    /// The company part of a registration.
    /// </summary>
    public class CompanyDto : BaseDto
    {
        public CompanyDto() : base()
        {
            StatusCode = HttpStatusCode.OK;
        }

        public CompanyDto(HttpStatusCode statusCode) : base(statusCode)
        {
        }
    }
}
