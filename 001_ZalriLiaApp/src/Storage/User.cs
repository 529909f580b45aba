/*
 * SQLite row holding the signed-in user's session and profile: the login name, the token and its
 * expiry, the login method, the remember-me flag, the selected plan, and contact and billing
 * details. Rights and Email are not stored as columns.
 */
using System;
using ZalriLia.Lib.Models.MasterData.Customers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalriLia.App.Storage;

public class User
{
    [PrimaryKey, AutoIncrement] 
    public long Id { get; set; }
    public string USR { get; set; }
    public string Token { get; set; }
    public DateTime TokenExpire { get; set; }
    /// <summary>
    /// Compares local DateTime.Now with TokenExpire, so TokenExpire must be stored in local time. A
    /// token whose expiry equals the current time still counts as valid.
    /// </summary>
    public bool TokenExpired()
    {
        return DateTime.Now > TokenExpire;
    }
    public LoginMethod LoggedWith { get; set; }
    public bool RememberMe { get; set; }
    public Guid SelectedPlan { get; set; }

    public string Password { get; set; }

    public string Language { get; set; }
    [Ignore]
    public SettingsRights Rights { get; set; }

    /// <summary>
    /// Not a column, because it just mirrors USR.
    /// </summary>
    [Ignore]
    public string Email => USR;
    public string CountryPrefix { get; set; }
    public string Telephone { get; set; }
    /// <summary>
    /// Null parts concatenate as empty strings, so a user with only FirstName "Ann" yields "Ann"
    /// after Trim.
    /// </summary>
    public string FullName => (FirstName + " " + LastName)?.Trim();
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string CompanyName { get; set; }
    public string CountryId { get; set; }
    public string VAT { get; set; }
    public string Address { get; set; }
    public string ZipCode { get; set; }
    public string City { get; set; }
    public string TaxCode { get; set; }
    public bool IsOwner { get; set; }
    public bool IsProfileCompleted { get; set; }
    public bool IsOperator { get; set; }
}
