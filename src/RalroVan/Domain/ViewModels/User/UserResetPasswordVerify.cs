/*
 * Completes a reset with the phone number, a new password with its confirmation, and Code.
 */
using RalroVan.Domain;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.User
{
    public class UserResetPasswordVerify
    {
        [DisplayName("شماره همراه")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        [RegularExpression(@"^09[0-9]{9}$", ErrorMessage = "شماره وارد شده معتبر نمی باشد!")]
        public string PhoneNumber { get; set; }

        [DisplayName("رمز عبور")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string NewPassword { get; set; }

        /// <summary>
        /// Must equal NewPassword; a null value fails as soon as NewPassword is set.
        /// </summary>
        [Compare("NewPassword", ErrorMessage = "رمز عبور با تکرار رمز عبور یکسان نمی باشد")]
        public string? ConfirmNewPassword { get; set; }
        /// <summary>
        /// Has no validation attribute, unlike the other fields.
        /// </summary>
        public string Code { get; set; }
    }
}
