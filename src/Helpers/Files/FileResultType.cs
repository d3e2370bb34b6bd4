/*
 * Classifies a file operation's outcome, from none through severity levels to specific path, name,
 * extension, access and existence failures.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files
{
    public enum FileResultType
    {
        None,
        Information,
        Warning,
        Error,
        TooLongFilePath,
        InvalidFilePath,
        InvalidFileName,
        InvalidExtension,
        ReadOnlyFile,
        OverwrittenFile,
        DoesNotExist,
        AccessDenied,
        HandleByAnotherResource
    }
}
