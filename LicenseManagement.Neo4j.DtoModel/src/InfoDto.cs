/*
 * Pairs one machine with a list of licences in a response that has a status; the list stays null
 * unless a caller assigns it.
 */
using System.Collections.Generic;
using System.Net;

namespace LicenseManagement.Neo4j.DtoModel
{
    public class InfoDto : BaseDto
    {
        public InfoDto() : base()
        {
            StatusCode = HttpStatusCode.OK;
        }

        public InfoDto(HttpStatusCode statusCode) : base(statusCode)
        { }

        public MachineDto MachineDto { get; set; }

        public List<LicenseDto> ListOfLicenseDto { get; set; }
    }
}
