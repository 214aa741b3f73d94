/*
 * Checks a value and returns a ValidationResult. A range check also reports which bound was
 * crossed, while choice and enum checks never set RangeErrorKind.
 */
using System;
using System.Linq;

namespace ValidationHelpers
{
    public enum RangeValidationErrorKind
    {
        BelowMinimum,
        AboveMaximum
    }

    public class ValidationResult
    {
        public ValidationResult(bool hasErrors, RangeValidationErrorKind? rangeErrorKind)
        {
            HasErrors = hasErrors;
            RangeErrorKind = rangeErrorKind;
        }

        public bool HasErrors { get; private set; }

        public RangeValidationErrorKind? RangeErrorKind { get; private set; }
    }

    public static class ValidationFunctions
    {
        public static ValidationResult RangeValidation<T>(T value, T minimum, T maximum) where T : IComparable<T>
        {
            RangeValidationErrorKind? kind = null;
            // Both bounds are inclusive: with bounds 0 and 100, the value 100 passes and 120 gives
            // AboveMaximum. The minimum is tested first, so it wins if the bounds are reversed.
            if (value.CompareTo(minimum) < 0)
                kind = RangeValidationErrorKind.BelowMinimum;
            else if (value.CompareTo(maximum) > 0)
                kind = RangeValidationErrorKind.AboveMaximum;
            return new ValidationResult(kind != null, kind);
        }

        public static ValidationResult ChoiceValidation<T>(T value, T[] choices) where T : IEquatable<T>
        {
            // An empty choices array always gives an error.
            return new ValidationResult(!choices.Any(n => n.Equals(value)), null);
        }

        public static ValidationResult EnumValidation<TEnum>(TEnum value)
        {
            // TEnum must be an enum type, or Enum.IsDefined throws; an undefined value such as
            // (Sonda.Unit)7 gives an error.
            return new ValidationResult(!Enum.IsDefined(typeof(TEnum), value), null);
        }
    }
}
