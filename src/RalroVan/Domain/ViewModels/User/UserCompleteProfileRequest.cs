/*
 * Completes a user profile with a name, an optional email, a password with its confirmation and an
 * optional inviter phone.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace RalroVan.Domain.ViewModels.User
{
    public class UserCompleteProfileRequest
    {
        [DisplayName("نام کامل")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string FullName { get; set; }

        public string? Email { get; set; }

        [DisplayName("رمز عبور")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Password { get; set; }

        /// <summary>
        /// Compare checks equality, so a null confirmation fails whenever Password is set.
        /// </summary>
        [Compare("Password", ErrorMessage = "رمز عبور با تکرار رمز عبور یکسان نمی باشد")]
        public string? ConfirmPassword { get; set; }

        /// <summary>
        /// The pattern check passes on null or empty input, so this field stays optional.
        /// </summary>
        [RegularExpression(@"^09[0-9]{9}$", ErrorMessage = "شماره وارد شده معتبر نمی باشد!")]
        public string? InvitedUser { get; [param: AllowNull]set; }

    }
}
