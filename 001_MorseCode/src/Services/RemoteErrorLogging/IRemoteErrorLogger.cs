using System;
using System.Collections.Generic;

namespace MorseCode.Services.RemoteErrorLogging
{
    /// <summary>
    ///     Interface which abstracts away <see cref="Microsoft.AppCenter.Crashes.Crashes" /> class from AppCenter SDK
    ///     which is a class of static methods, making it unreplacable by another remote error logging system or a mock during
    ///     Unit Testing.
    /// </summary>
    public interface IRemoteErrorLogger
    {
        /// <summary>
        /// When false, Log calls are expected to send nothing.
        /// </summary>
        bool IsRemoteErrorReportingEnabled { get; set; }

        /// <summary>
        ///     Main method of this interface. Allows logging a handled exception.
        /// </summary>
        void Log(Exception exception, Dictionary<string, string> properties);
    }
}
