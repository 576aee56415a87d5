/*
 * Identifies a machine by an identification string, operating system and name; when nested in
 * another DTO, it keeps its own StatusCode, separate from that container's.
 */
using System.Net;

namespace LicenseManagement.Neo4j.DtoModel
{
    public class MachineDto : BaseDto
    {
        public MachineDto() : base()
        {
            StatusCode = HttpStatusCode.OK;
        }

        public MachineDto(HttpStatusCode statusCode) : base(statusCode)
        {
        }

        public string MachineIdentification { get; set; }

        public string OperatingSystem { get; set; }

        public string MachineName { get; set; }
    }
}
