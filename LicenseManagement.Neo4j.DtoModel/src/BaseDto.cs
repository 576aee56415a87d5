/*
 * Holds an HTTP status code for the derived DTOs; the parameterless constructor sets it to OK.
 */
namespace LicenseManagement.Neo4j.DtoModel {
    public class BaseDto {
        public BaseDto() {
            this.StatusCode = System.Net.HttpStatusCode.OK;
        }

        public BaseDto(System.Net.HttpStatusCode statusCode) {
            this.StatusCode = statusCode;
        }

        public System.Net.HttpStatusCode StatusCode { get; set; }
    }
}
