/*
 * Declares the library's error log messages as extension methods on ILogger. The
 * Microsoft.Extensions.Logging source generator writes each method body from its LoggerMessage
 * attribute, so the class must stay static partial and each method partial with no body. Every
 * entry logs at Error level and passes the Exception as the log's exception rather than as a
 * message argument. Any other parameter fills the placeholder of the same name in the Japanese
 * message template. Event IDs are grouped by tens: 0–5 for stored IDs and their encryption, 11–13
 * dongles, 21–25 grades, 31–37 licenses and 41–45 users.
 */
using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.Logging;


namespace Cydevex.JukeDoX4.Authentication;

// ILogger でのエラー出力定型文
internal static partial class AuthenticationLibraryErrors
{
    /// <summary>
    /// Takes only the exception, so the message has no placeholders and a caller writes
    /// logger.LogReadUserIdError(ex).
    /// </summary>
    [LoggerMessage(
        EventId = 0,
        Level   = LogLevel.Error,
        Message = "ユーザーID読み込みエラー"
    )]
    internal static partial void LogReadUserIdError(
        this ILogger logger,
        Exception    e
    );


    [LoggerMessage(
        EventId = 1,
        Level   = LogLevel.Error,
        Message = "ライセンスID読み込みエラー"
    )]
    internal static partial void LogReadLicenseId(
        this ILogger logger,
        Exception    e
    );


    /// <summary>
    /// Event IDs 2 to 5 cover writing, JSON reading, encryption and decryption of the stored
    /// authentication input; changing an ID changes what log filters and queries match on.
    /// </summary>
    [LoggerMessage(
        EventId = 2,
        Level   = LogLevel.Error,
        Message = "ライセンス入力情報書き込みエラー"
    )]
    internal static partial void LogAuthIdStoreSaveError(
        this ILogger logger,
        Exception    e
    );


    [LoggerMessage(
        EventId = 3,
        Level   = LogLevel.Error,
        Message = "Json読み込みエラー"
    )]
    internal static partial void LogAuthIdStoreReadJsonError(
        this ILogger logger,
        Exception    e
    );


    [LoggerMessage(
        EventId = 4,
        Level   = LogLevel.Error,
        Message = "暗号化エラー"
    )]
    internal static partial void LogAuthIdStoreEncryptError(
        this ILogger logger,
        Exception    e
    );


    [LoggerMessage(
        EventId = 5,
        Level   = LogLevel.Error,
        Message = "復号エラー"
    )]
    internal static partial void LogAuthIdStoreDecryptError(
        this ILogger logger,
        Exception    e
    );


    /// <summary>
    /// This parameter is named exception where earlier ones use e; the generator picks out the
    /// exception by its type, so its name plays no part in the template.
    /// </summary>
    [LoggerMessage(
        EventId = 11,
        Level   = LogLevel.Error,
        Message = "ドングルリストエラー"
    )]
    internal static partial void LogDongleHttpHttpServiceDonglesError(
        this ILogger logger,
        Exception    exception
    );


    [LoggerMessage(
        EventId = 12,
        Level   = LogLevel.Error,
        Message = "ドングルリスト解析エラー"
    )]
    internal static partial void LogDongleHttpHttpServiceDonglesDeserializeError(
        this ILogger logger,
        Exception    e
    );


    /// <summary>
    /// The {dongle} placeholder binds to the dongle parameter by name, so renaming only one of them
    /// stops the generator from matching them; the value is kept as a structured log property as
    /// well as formatted into the text.
    /// </summary>
    [LoggerMessage(
        EventId = 13,
        Level   = LogLevel.Error,
        Message = "ドングル作成エラー {dongle}"
    )]
    internal static partial void LogDongleHttpHttpServiceCreateError(
        this ILogger logger,
        Exception    exception,
        Types.Dongle dongle
    );


    [LoggerMessage(
        EventId = 21,
        Level   = LogLevel.Error,
        Message = "製品グレード一覧"
    )]
    internal static partial void LogGradeHttpServiceGradesError(
        this ILogger logger,
        Exception    exception
    );


    [LoggerMessage(
        EventId = 22,
        Level   = LogLevel.Error,
        Message = "製品グレード作成"
    )]
    internal static partial void LogGradeHttpServiceCreateError(
        this ILogger logger,
        Exception    exception
    );


    [LoggerMessage(
        EventId = 23,
        Level   = LogLevel.Error,
        Message = "製品グレード詳細 {uuid}"
    )]
    internal static partial void LogGradeHttpServiceDetailError(
        this ILogger logger,
        Exception    exception,
        string       uuid
    );


    /// <summary>
    /// Two placeholders need two parameters of the same names after the exception; the Grade object
    /// appears in the message text in its formatted string form.
    /// </summary>
    [LoggerMessage(
        EventId = 24,
        Level   = LogLevel.Error,
        Message = "製品グレード編集 {uuid} {grade}"
    )]
    internal static partial void LogGradeHttpServiceEditError(
        this ILogger  logger,
        Exception     exception,
        string        uuid,
        Types.Grade   grade
    );


    /// <summary>
    /// The bool state goes into the message as text, so for uuid "abc" and state false the line
    /// reads "製品グレード無効化 abc False".
    /// </summary>
    [LoggerMessage(
        EventId = 25,
        Level   = LogLevel.Error,
        Message = "製品グレード無効化 {uuid} {state}"
    )]
    internal static partial void LogGradeHttpServiceDisableError(
        this ILogger logger,
        Exception    exception,
        string       uuid,
        bool         state
    );


    [LoggerMessage(
        EventId = 31,
        Level   = LogLevel.Error,
        Message = "ライセンス一覧解析エラー"
    )]
    internal static partial void LogLicenseHttpServiceLicensesParseError(
        this ILogger logger,
        Exception    exception
    );



    [LoggerMessage(
        EventId = 32,
        Level   = LogLevel.Error,
        Message = "ライセンス一覧エラー"
    )]
    internal static partial void LogLicenseHttpServiceLicensesError(
        this ILogger logger,
        Exception    exception
    );


    [LoggerMessage(
        EventId = 34,
        Level   = LogLevel.Error,
        Message = "ライセンス詳細エラー {uuid}"
    )]
    internal static partial void LogLicenseHttpServiceDetailError(
        this ILogger logger,
        Exception    exception,
        string       uuid
    );


    [LoggerMessage(
        EventId = 36,
        Level   = LogLevel.Error,
        Message = "ライセンス無効化エラー {uuid} {state}"
    )]
    internal static partial void LogLicenseHttpServiceDisableError(
        this ILogger logger,
        Exception    exception,
        string       uuid,
        bool         state
    );


    /// <summary>
    /// Three placeholders map to uuid, computerId and force; adding a placeholder without a
    /// parameter of the same name breaks generation.
    /// </summary>
    [LoggerMessage(
        EventId = 37,
        Level   = LogLevel.Error,
        Message = "ライセンス紐づけエラー {uuid} {computerId} {force}"
    )]
    internal static partial void LogLicenseHttpServiceActivateError(
        this ILogger logger,
        Exception    exception,
        string       uuid,
        string       computerId,
        bool         force
    );


    [LoggerMessage(
        EventId = 41,
        Level   = LogLevel.Error,
        Message = "ユーザー一覧エラー"
    )]
    internal static partial void LogUserHttpServiceUsersError(
        this ILogger logger,
        Exception    exception
    );



    [LoggerMessage(
        EventId = 42,
        Level   = LogLevel.Error,
        Message = "ユーザー作成エラー"
    )]
    internal static partial void LogUserHttpServiceCreateError(
        this ILogger logger,
        Exception    exception
    );


    [LoggerMessage(
        EventId = 43,
        Level   = LogLevel.Error,
        Message = "ユーザー詳細エラー {uuid}"
    )]
    internal static partial void LogUserHttpServiceDetailError(
        this ILogger logger,
        Exception    exception,
        string       uuid
    );


    /// <summary>
    /// This last entry uses EventId 45; a new message needs an ID not used above so its events stay
    /// distinguishable.
    /// </summary>
    [LoggerMessage(
        EventId = 45,
        Level   = LogLevel.Error,
        Message = "ユーザー一無効化エラー {uuid} {state}"
    )]
    internal static partial void LogUserHttpServiceDisableError(
        this ILogger logger,
        Exception    exception,
        string       uuid,
        bool         state
    );
}
