/*
 * Outcomes a receiver command's parser reports for each reply character and for a whole reply.
 */
namespace GARRINIX.Devices.Commands
{
    public enum ParseResult
    {
        Unhandled = 0,
        UnhandledWithRemainder,
        Handled,
        PartiallyHandled,
        Complete,
        CompleteWithRemainder,
        Failed,
        FailedCommandId
    }
}
