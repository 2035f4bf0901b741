/*
 * Starts a password reset with only a phone number, which must match the pattern of 09 followed by
 * nine digits.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.User
{
    public class UserResetPasswordRequest
    {
        [DisplayName("شماره همراه")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        [RegularExpression(@"^09[0-9]{9}$", ErrorMessage = "شماره وارد شده معتبر نمی باشد!")]
        public string PhoneNumber { get; set; }
    }
}
