/*
 * Holds a user's contact fields and checks email syntax against one shared case-insensitive regex;
 * ToString shows only the mobile number.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class AppUser
{
    private static Regex ValidEmailRegex = CreateValidEmailRegex();

    //PERSON DETAILS
    public string countryCode = string.Empty;
    public string mobileNumber = string.Empty;
    public string age = string.Empty;

    private static Regex CreateValidEmailRegex()
    {
        // The local part is a quoted string or unquoted characters with no leading, trailing or
        // doubled dot; the domain starts and ends alphanumeric and ends in a dot plus letters.
        string validEmailPattern =
            @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|"
            + @"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)"
            + @"@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";

        return new Regex(validEmailPattern, RegexOptions.IgnoreCase);
    }

    #region PublicMethods;
    public bool IsValidEmail(string emailAddress)
    {
        // A null address throws here; the match below uses the untrimmed text.
        if (emailAddress.Trim().Length <= 0)
            return false;

        return ValidEmailRegex.IsMatch(emailAddress);
    }
    #endregion

    #region ToString

    public override string ToString()
    {
        string userDetailsToDisplay = string.Empty;
        userDetailsToDisplay += "mobile :" + mobileNumber;
        return userDetailsToDisplay;
    }
    #endregion
}
