/*
 * Feedback text and sender; unlike most DTOs here, it skips BaseDto and has no status code.
 */
namespace LicenseManagement.Neo4j.DtoModel
{
    public enum RevitErrorEnumDto
    {
        ERROR,
        WARNING,
        INFO
    }

    public class FeedbackDto
    { 
        public string Text { get; set; }
        public string From { get; set; }

        public FeedbackDto()
        { }
    }
}
