/*
 * Identifies which field of the external registration screens an error belongs to: phone, name,
 * surname or SMS code.
 */
namespace BackendLibrary.UserInterface
{
    public enum TextFieldErrorType
    {
        ExternalRegistrationStartScreenPhoneError,
        ExternalRegistrationFormScreenPhoneError,
        ExternalRegistrationFormScreenNameError,
        ExternalRegistrationFormScreenSurnameError,
        ExternalRegistrationFormSmsCodeError
    }
}
