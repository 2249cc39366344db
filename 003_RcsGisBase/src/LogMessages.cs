/*
 * Defines strongly typed ILogger extension methods for crash reporting and GIS pipe message
 * traffic. The LoggerMessage source generator writes each partial method body from its attribute
 * and binds each parameter to the placeholder of the same name. Event ids are grouped by role: the
 * 1000s for unhandled exceptions, the 1100s for outgoing messages, and the 1110s for incoming
 * messages and their errors.
 */
using Microsoft.Extensions.Logging;

namespace RcsGisBase;

public static partial class LogMessages
{
    #region Critical

    /// <summary>
    /// The Exception parameter is attached to the log entry as its exception rather than formatted
    /// into the text, so only handled fills a placeholder.
    /// </summary>
    [LoggerMessage(
        EventId = 1000,
        Level = LogLevel.Critical,
        Message = "Dispatcher_UnhandledException - Handled:{handled}")]
    public static partial void DispatcherUnhandledException(
        this ILogger logger,
        Exception ex,
        bool handled);

    [LoggerMessage(
        EventId = 1001,
        Level = LogLevel.Critical,
        Message = "AppDomain_UnhandledException - IsTerminating:{isTerminating}")]
    public static partial void AppDomainUnhandledException(
        this ILogger logger,
        Exception ex,
        bool isTerminating);

    [LoggerMessage(
        EventId = 1002,
        Level = LogLevel.Critical,
        Message = "TaskScheduler_UnobservedTaskException")]
    public static partial void TaskSchedulerUnobservedTaskException(
        this ILogger logger,
        Exception ex);

    #endregion Critical

    #region Information

    [LoggerMessage(
        EventId = 1100,
        Level = LogLevel.Information,
        Message = "Odeslaná zpráva {methodName}")]
    public static partial void MessageSend(this ILogger logger, string methodName);

    /// <summary>
    /// The @ asks structured sinks to serialize the whole GisMessage, and the generated body checks
    /// that Trace is enabled before formatting.
    /// </summary>
    [LoggerMessage(
        EventId = 1101,
        Level = LogLevel.Trace,
        Message = "Odchozí zpráva {@gisMessage}")]
    public static partial void MessageSendFull(this ILogger logger, GisMessage gisMessage);

    /// <summary>
    /// The message has no placeholder, so the attached exception carries all the detail.
    /// </summary>
    [LoggerMessage(
        EventId = 1102,
        Level = LogLevel.Error,
        Message = "Pipe from GIS")]
    public static partial void GisPipeSenderError(
        this ILogger logger,
        Exception ex);

    #endregion Information

    [LoggerMessage(
        EventId = 1110,
        Level = LogLevel.Information,
        Message = "Přijmuta zpráva {methodName}")]
    public static partial void MessageReceive(this ILogger logger, string methodName);

    [LoggerMessage(
        EventId = 1111,
        Level = LogLevel.Trace,
        Message = "Příchozí zpráva {@gisMessage}")]
    public static partial void MessageReceiveFull(this ILogger logger, GisMessage gisMessage);

    [LoggerMessage(
        EventId = 1112,
        Level = LogLevel.Error,
        Message = "Pipe to GIS")]
    public static partial void GisPipeRecieverError(
        this ILogger logger,
        Exception ex);

    /// <summary>
    /// Event ids must stay distinct across the class, because the generator warns on duplicates.
    /// </summary>
    [LoggerMessage(
        EventId = 1113,
        Level = LogLevel.Error,
        Message = "Chyba při zpracování zprávy {methodName}")]
    public static partial void ProcessMessageError(
        this ILogger logger,
        Exception ex,
        string methodName);

}
