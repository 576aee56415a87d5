/*
 * Defines an employee record and its salutation and language enums; like the other BaseDto
 * subclasses, it starts with status OK unless a status is passed in.
 */
using System.Net;

namespace LicenseManagement.Neo4j.DtoModel {
    /// <summary>
    /// An unset Salutation reads as Diverse, the first member and so the default.
    /// </summary>
    public enum SalutationDto {
        Diverse,
        Mr,
        Ms
    }

    public enum LanguageDto {
        German,
        English,
    }

    public class EmployeeDto : BaseDto {
        public EmployeeDto() : base() {
            StatusCode = HttpStatusCode.OK;
        }

        public EmployeeDto(HttpStatusCode statusCode) : base(statusCode) { }

        public string Title { get; set; }
        public string FirstName { get; set; }
        public string FamilyName { get; set; }
        public SalutationDto Salutation { get; set; }
        public LanguageDto Language { get; set; }
        public string Position { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
    }
}
