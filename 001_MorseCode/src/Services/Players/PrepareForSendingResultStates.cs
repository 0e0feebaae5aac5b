/*
 * Outcomes of preparing an output, including waiting for the user to grant a permission.
 */
namespace MorseCode.Services.Players
{
    public enum PrepareForSendingResultStates
    {
        Success,

        Failure,

        WaitingForUserGrantingPermission,

        Cancelled
    }
}
