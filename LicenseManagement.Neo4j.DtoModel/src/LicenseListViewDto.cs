/*
 * Pairs one licence with the machines listed under it for a list view, with the inherited status;
 * the machine list starts null.
 */
using System.Collections.Generic;
using System.Net;

namespace LicenseManagement.Neo4j.DtoModel {
    public class LicenseListViewDto : BaseDto {
        public LicenseListViewDto() : base() {
            StatusCode = HttpStatusCode.OK;
        }

        public LicenseListViewDto(HttpStatusCode statusCode) : base(statusCode)
        { }

        public LicenseDto LicenseDto { get; set; }

        public List<MachineDto> ListOfMachineDto { get; set; }
    }
}
