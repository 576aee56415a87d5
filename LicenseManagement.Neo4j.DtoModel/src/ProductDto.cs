/*
 * Names a product and its version as strings, with the status code inherited from BaseDto
 * defaulting to OK.
 */
using System;

namespace LicenseManagement.Neo4j.DtoModel {
    public class ProductDto : BaseDto {
        public ProductDto():base() {
            StatusCode = System.Net.HttpStatusCode.OK;
        }

        public ProductDto(System.Net.HttpStatusCode statusCode) : base(statusCode) { }

        public string Name { get; set; }
        public string Version { get; set; }
    }
}
