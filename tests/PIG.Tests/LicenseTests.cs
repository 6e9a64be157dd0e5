/*
 * Drives UserRegisterFreeData.Validate with one sign-up form per row, each breaking exactly one
 * rule while passing the rules covered by the rows above it. It checks both the returned flag and
 * the message looked up from Resources. The last row breaks nothing and expects true with an empty
 * message.
 */
using PIG.LicenseManagers;
using PIG.Properties;
using Xunit;

namespace PIG.Tests
{
    public class LicenseTests
    {
        /// <summary>
        /// A last name of one space counts as empty, and "abcd" is too short. Confirming with
        /// "Ann@" instead of "ann@" fails, so the address comparison is case-sensitive.
        /// </summary>
        [Theory]
        [InlineData("", "Smith", "secret", "ann@docs.example", "ann@docs.example", nameof(Resources._LicenseNameEmpty))]
        [InlineData("Ann", " ", "secret", "ann@docs.example", "ann@docs.example", nameof(Resources._LicenseLastNameEmpty))]
        [InlineData("Ann", "Smith", "", "ann@docs.example", "ann@docs.example", nameof(Resources._LicensePasswordEmpty))]
        [InlineData("Ann", "Smith", "sec ret", "ann@docs.example", "ann@docs.example", nameof(Resources._PasswordCantHaveWhiteSpace))]
        [InlineData("Ann", "Smith", "abcd", "ann@docs.example", "ann@docs.example", nameof(Resources._LicensePasswordTooShort))]
        [InlineData("Ann", "Smith", "secret", "ann.docs.example", "ann.docs.example", nameof(Resources._LicenseEmailInvalid))]
        [InlineData("Ann", "Smith", "secret", null, null, nameof(Resources._LicenseEmailInvalid))]
        [InlineData("Ann", "Smith", "secret", "ann@docs.example", "Ann@docs.example", nameof(Resources._LicenseEmailConfirmationMatch))]
        [InlineData("Ann", "Smith", "secret", "ann@docs.example", "ann@docs.example", null)]
        public void Validate_StopsAtTheFirstRuleTheSignUpFormBreaks(string name, string lastName, string password, string email, string emailConfirm, string expectedMessage)
        {
            UserRegisterFreeData data = new UserRegisterFreeData
            {
                Name = name,
                LastName = lastName,
                Password = password,
                Email = email,
                EmailConfirm = emailConfirm
            };

            bool valid = data.Validate(out string message);

            Assert.Equal(expectedMessage == null, valid);
            // Rows name resource keys rather than messages, and a null key maps to the empty
            // string that Validate gives on success.
            Assert.Equal(expectedMessage == null ? "" : Resources.ResourceManager.GetString(expectedMessage), message);
        }
    }
}
