/*
 * Admin login form with a required UserName and Password; Required by default rejects null, empty
 * and whitespace-only strings and shows the labelled message.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.Admin
{
    public class AdminLoginViewModel
    {
        [DisplayName("نام کاربری")]
        [Required(ErrorMessage ="لطفا {0} را وارد کنید")]
        public string UserName { get; set; }

        [DisplayName("کلمه عبور")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string Password { get; set; }
    }
}
