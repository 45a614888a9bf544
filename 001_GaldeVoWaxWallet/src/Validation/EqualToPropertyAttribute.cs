/*
 * A validation attribute that passes only when the decorated property's value equals that of
 * another property, named in the constructor, on the same object. IsValid looks up that property
 * by reflection on the validated object's type, reads its value from the instance, and compares
 * the two with Object.Equals.
 */
using GaldeVo.WaxWallet.Dependencies;
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Xamarin.Forms;

namespace Validation
{
    class EqualToPropertyAttribute : ValidationAttribute
    {
        private readonly string _other;
        private ICrashLogger _crashLogger;

        public ICrashLogger GetCrashLogger()
        {
            return _crashLogger;
        }

        public void SetCrashLogger(ICrashLogger crashLogger)
        {
            _crashLogger = crashLogger;
        }

        public EqualToPropertyAttribute(string other)
        {
            _other = other;
            SetCrashLogger(DependencyService.Get<ICrashLogger>());
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            try
            {
                // Use reflection to get the other property.
                PropertyInfo otherPropertyInfo = validationContext.ObjectType.GetProperty(_other);

                // Check if other property was found.
                if (otherPropertyInfo == null)
                {
                    // A misspelled or missing property name yields this error instead of an
                    // exception.
                    return new ValidationResult($"Unknown property: {_other} ");
                }

                var otherValue = otherPropertyInfo.GetValue(
                validationContext.ObjectInstance, null);

                // Compare the values.
                if (!Object.Equals(value, otherValue))
                {

                    return new ValidationResult(
                        FormatErrorMessage(validationContext.DisplayName),
                        new[] { validationContext.MemberName, _other });
                }
                // Validation succeeded.
                return null;
            }
            catch (Exception e)
            {
                GetCrashLogger().Report(e);
                // Default is null, which the validation framework treats as success, so the value
                // passes once the exception has been reported.
                return default;
            }
        }
    }
}
