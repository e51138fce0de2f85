/*
 * Joins the key columns from MembershipRowKey with the remaining account columns of a membership
 * row. It is a plain holder with no checks, so any string may be null.
 */
using System;

namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// A row of the [aspnet_Membership] table.
  /// </summary>
  public class MembershipRow : MembershipRowKey
  {
    public string Password { get; set; }

    public int PasswordFormat { get; set; }

    public string PasswordSalt { get; set; }

    public string MobilePIN { get; set; }

    public string Email { get; set; }

    public string LoweredEmail { get; set; }

    public string PasswordQuestion { get; set; }

    public string PasswordAnswer { get; set; }

    public bool IsApproved { get; set; }

    public bool IsLockedOut { get; set; }

    /// <summary>
    /// The DateTime columns are non-nullable, so a row always carries a value; an unset one reads
    /// as DateTime.MinValue.
    /// </summary>
    public DateTime CreateDate { get; set; }

    public DateTime LastLoginDate { get; set; }

    public DateTime LastPasswordChangedDate { get; set; }

    public DateTime LastLockoutDate { get; set; }

    public int FailedPasswordAttemptCount { get; set; }

    public DateTime FailedPasswordAttemptWindowStart { get; set; }

    public int FailedPasswordAnswerAttemptCount { get; set; }

    public DateTime FailedPasswordAnswerAttemptWindowStart { get; set; }

    public string Comment { get; set; }
  }
}
