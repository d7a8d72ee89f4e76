/*
 * Defines WPF validation rules that each turn a bound value into a ValidationResult: valid with no
 * error content, or invalid with a message. The required-field rules convert the value to a string
 * and report "Campo Requerido" when it is blank. Parse failures are caught as FormatException and
 * returned as invalid results carrying the exception message.
 */
using System;
using System.Windows.Controls;

namespace BelbeFen.ValidationRules
{
    /// <summary>
    /// Rejects null, empty or whitespace-only values. Convert.ToString gives an empty string for
    /// null, so "   " fails and "a" passes.
    /// </summary>
    public class StringValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value,System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                string strValue = Convert.ToString(value);
                if (string.IsNullOrWhiteSpace(strValue))
                {
                    return new ValidationResult(false, "Campo Requerido");
                }

                return new ValidationResult(true, null);

            }
            catch (FormatException ex)
            {
                return new ValidationResult(false,
               ex.Message);
            }


        }
    }
    /// <summary>
    /// Runs the same whitespace check as StringValidationRule, so attaching either one to a binding
    /// gives identical results.
    /// </summary>
    public class StringValidationRule2 : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                string strValue = Convert.ToString(value);
                if (string.IsNullOrWhiteSpace(strValue))
                {
                    return new ValidationResult(false, "Campo Requerido");
                }

                return new ValidationResult(true, null);

            }
            catch (FormatException ex)
            {
                return new ValidationResult(false,
               ex.Message);
            }


        }
    }

    public class CedulaValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                string str = Convert.ToString(value);
                if (string.IsNullOrWhiteSpace(str) || string.IsNullOrEmpty(str))
                {
                    return new ValidationResult(false, "Campo Requerido");
                }
                // A value passes only if it is non-blank and at least nine characters long. For
                // example, "12345678" (8 characters) gets the required-field message, while
                // "123456789" passes.
                if (str.Length <= 8)
                {
                    return new ValidationResult(false, "Campo Requerido");
                }

                return new ValidationResult(true, null);

            }
            catch (FormatException ex)
            {
                return new ValidationResult(false,
               ex.Message);
            }


        }
    }

    public class DateValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                // Strings are parsed with the current thread culture, not the cultureInfo
                // argument. A null value converts to DateTime.MinValue without throwing, so the
                // check below is what rejects it.
                DateTime dato = Convert.ToDateTime(value);
                if (value == null)
                {
                    return new ValidationResult(false, "Campo Requerido");
                }

                return new ValidationResult(true, null);

            }
            catch (FormatException ex)
            {
                return new ValidationResult(false,
               ex.Message);
            }


        }
    }

    public class ComboValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                string strValue = Convert.ToString(value) ?? "";
                if (string.IsNullOrWhiteSpace(strValue))
                {
                    return new ValidationResult(false, "Campo Requerido");
                }

                return new ValidationResult(true, null);

            }
            catch (FormatException ex)
            {
                return new ValidationResult(false,
               ex.Message);
            }


        }
    }

    public class EmailValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                string strValue = Convert.ToString(value)??"";
                // The rule passes only if MailAddress accepts the text. A malformed address throws
                // FormatException, and an empty string throws an ArgumentException that the
                // general handler catches; both become invalid results.
                System.Net.Mail.MailAddress mail = new System.Net.Mail.MailAddress(strValue);
                return new ValidationResult(true, null);

            }
            catch (FormatException ex)
            {
                return new ValidationResult(false, ex.Message);
            }
            catch (Exception ex)
            {
                return new ValidationResult(false, ex.Message);
            }


        }
    }

}
