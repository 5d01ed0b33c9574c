/*
 * Wraps cached online registration data as authentication data. It exposes the grade only on
 * success, formats the expiration and retry times, and decides whether new data may replace it.
 */
using System;
using System.Collections.Generic;

namespace Cydevex.JukeDoX4.Authentication.Online;

public interface IRegistrationInformation
{
  public string Os { get; }
  public string Host { get; }
  public string Cpu { get; }
  public string Ram { get; }
  public string Storage { get; }
  public string User { get; }
  public string Machine { get; }


}

public sealed partial class OnlineAuthenticationData : Cydevex.Extensions.Authentication.IAuthenticationData
{

  public OnlineAuthenticationData(OnlineCachedAuthenticationData data, bool succeed, IReadOnlyList<string> errors)
  {
    this.Authenticator = "JukeDoX4オンライン認証";
    this.CachedAuthenticationData = data;
    Registration = data.Registration;
    Succeed = succeed;
    Errors = errors;
  }


  public Guid Guid => CachedAuthenticationData.Guid;
  /// <summary>
  /// A failed result yields null even when a registration with a grade exists. GetGradeName below
  /// does not check Succeed.
  /// </summary>
  public Extensions.Authentication.IProductGrade? GetGrade() => Succeed ? Registration?.Grade : null;
  public string GetGradeName() => Registration.Grade?.Name ?? "不明";
  /// <summary>
  /// Both times are converted to local time before formatting, so the text depends on the machine's
  /// time zone.
  /// </summary>
  public string GetExpiration() => $"{CachedAuthenticationData.Registration.Expiration.LocalDateTime:yyyy年 MM 月 dd日 HH時 mm分}";
  public string GetRetry() => $"{CachedAuthenticationData.Registration.RetryAllowedAt.LocalDateTime:yyyy年 MM 月 dd日 HH時 mm分}";


  /// <summary>
  /// True only when the serial codes and computer ids match ignoring case, the versions compare
  /// equal (false if the current version is null), and the new expiration is the same or later.
  /// </summary>
  public bool IsOverWritable(OnlineAuthenticationData newData)
  {
    var isVersionLow = Registration.SerialCode.Equals(newData.Registration.SerialCode, StringComparison.InvariantCultureIgnoreCase);
    var isDifferentComputer = Registration.ComputerId.Equals(newData.Registration.ComputerId, StringComparison.InvariantCultureIgnoreCase);
    var isNewVersion = CachedAuthenticationData.Registration.Version?.Equals(newData.CachedAuthenticationData.Registration.Version) ?? false;
    var isAfterThanCurrent = CachedAuthenticationData.Registration.Expiration <= newData.CachedAuthenticationData.Registration.Expiration;

    return isVersionLow && isDifferentComputer && isNewVersion && isAfterThanCurrent;
  }

}
