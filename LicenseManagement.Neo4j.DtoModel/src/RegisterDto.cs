/*
 * Bundles the company, employee, machine and module sent for registration, plus the inherited
 * status. Callers can build it empty, with only a status, or with all four parts at once.
 */
using System;
using System.Net;

namespace LicenseManagement.Neo4j.DtoModel
{
    public class RegisterDto : BaseDto
    {
        public RegisterDto() : base()
        {
            StatusCode = HttpStatusCode.OK;
        }

        public RegisterDto(HttpStatusCode statusCode) : base(statusCode)
        { }

        /// <summary>
        /// Throws ArgumentNullException, naming the argument, at the first null part; the
        /// parameterless and status-only constructors instead leave all four parts null.
        /// </summary>
        public RegisterDto(CompanyDto companyDto, EmployeeDto employeeDto, MachineDto machineDto, ModuleDto moduleDto) : base()
        {
            CompanyDto = companyDto ?? throw new ArgumentNullException(nameof(companyDto));
            EmployeeDto = employeeDto ?? throw new ArgumentNullException(nameof(employeeDto));
            MachineDto = machineDto ?? throw new ArgumentNullException(nameof(machineDto));
            ModuleDto = moduleDto ?? throw new ArgumentNullException(nameof(moduleDto));
        }

        public CompanyDto CompanyDto { get; set; }

        public EmployeeDto EmployeeDto { get; set; }

        public MachineDto MachineDto { get; set; }

        public ModuleDto ModuleDto { get; set; }
    }
}
