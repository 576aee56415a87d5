/*
 * Names a module by a single string, with the inherited status that defaults to OK.
 */
using System.Net;

namespace LicenseManagement.Neo4j.DtoModel
{
    public class ModuleDto : BaseDto
    {
        public ModuleDto() : base()
        {
            StatusCode = HttpStatusCode.OK;
        }

        public ModuleDto(HttpStatusCode statusCode) : base(statusCode)
        {
        }

        public string Name { get; set; }
    }
}
