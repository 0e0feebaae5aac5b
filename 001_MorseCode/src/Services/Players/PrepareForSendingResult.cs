/*
 * Outcome of an output's preparation step: a State plus optional error details, created through
 * the static factory methods.
 */
using System;

namespace MorseCode.Services.Players
{
    public class PrepareForSendingResult
    {
        public PrepareForSendingResultStates State { get; set; }

        /// <summary>
        /// Only the Success and Failure states set these to true; the waiting-for-permission and
        /// cancelled states leave both false, and MorsePlayer treats anything other than Success as
        /// a failure.
        /// </summary>
        public bool Success => State == PrepareForSendingResultStates.Success;
        public bool Failure => State == PrepareForSendingResultStates.Failure;

        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }

        public static PrepareForSendingResult SuccessResult() => new PrepareForSendingResult { State = PrepareForSendingResultStates.Success };
        public static PrepareForSendingResult WaitingUserGrantingPermissionResult() => new PrepareForSendingResult { State = PrepareForSendingResultStates.WaitingForUserGrantingPermission };
        public static PrepareForSendingResult CancelledResult() => new PrepareForSendingResult { State = PrepareForSendingResultStates.Cancelled };

        /// <summary>
        /// With a null exception the State is still Failure, and both Exception and ErrorMessage
        /// stay null.
        /// </summary>
        public static PrepareForSendingResult ErrorResult(Exception exception) => new PrepareForSendingResult { State = PrepareForSendingResultStates.Failure, Exception = exception, ErrorMessage = exception?.Message };
        public static PrepareForSendingResult ErrorResult(string errorMessage) => new PrepareForSendingResult { State = PrepareForSendingResultStates.Failure, ErrorMessage = errorMessage };
    }
}
