/*
 * Adds two headers to an outgoing request: a fixed access key, and a time-based one-time password
 * computed from a Base32-decoded shared secret at the current UTC time. SetHeaders is the single
 * entry point, and the code is recomputed on every call because it changes over time.
 */
using OtpNet;
using Cydevex.JukeDoX4.Authentication.HTTP;
using System;
using System.Net.Http;

namespace Cydevex.JukeDoX4.Auth.Online;

internal sealed class Security : ISecurity
{
    static readonly string AccessHeaderName = "X-JukeDoX4-ACCESS";
    static readonly string AccessHeaderValue = "ACCESS_KEY_PLACEHOLDER";
    static readonly string UserSecret = "USERSECRETPLACEHOLDER";
    static readonly string UserSecretHeaderName = "X-JUKEDOX4-TOKEN-USER";
        public void SetHeaders(HttpRequestMessage requestMessage)
    {
        SetAccessHeader(requestMessage);
        SetUserToken(requestMessage);
    }

    static void SetAccessHeader(HttpRequestMessage requestMessage)
    {
        requestMessage.Headers.Add(AccessHeaderName, AccessHeaderValue);
    }
    static void SetUserToken(HttpRequestMessage requestMessage)
    {
        var secret = Base32Encoding.ToBytes(UserSecret);
        var totp = new Totp(secret);
        var remainingSeconds = totp.RemainingSeconds(DateTime.UtcNow);
        var code = totp.ComputeTotp(DateTime.UtcNow);
        requestMessage.Headers.Add(UserSecretHeaderName, code);
    }
}
