/*
 * Holds the errors that validation produces. Every error has a level and a description; a range
 * error also keeps the minimum, maximum, default and offending value, and a choice error keeps the
 * value and the allowed options. These values are stored as object, so any type fits, and tests
 * compare them as boxed values such as decimals or ints.
 */
using System;
using System.Collections;
using System.Linq;
using ALMETO.Core;

namespace ValidationHelpers
{
    public class ValidationError
    {
        public ValidationError(ErrorLevel level, string description)
        {
            Level = level;
            Description = description;
        }

        public ErrorLevel Level { get; private set; }

        public string Description { get; private set; }
    }

    public class RangeValidationError : ValidationError
    {
        public RangeValidationError(ErrorLevel level, string description, object minimum, object maximum, object def, object value)
            : base(level, description)
        {
            Minimum = minimum;
            Maximum = maximum;
            Default = def;
            Value = value;
        }

        public object Minimum { get; private set; }

        public object Maximum { get; private set; }

        public object Default { get; private set; }

        public object Value { get; private set; }
    }

    public class ChoiceValidationError : ValidationError
    {
        public ChoiceValidationError(ErrorLevel level, string description, object value, IEnumerable choices)
            : base(level, description)
        {
            Value = value;
            // The choices are copied into an array once, so later changes to the source sequence
            // do not show here; a null sequence throws.
            Choices = choices.Cast<object>().ToArray();
        }

        public object Value { get; private set; }

        public object[] Choices { get; private set; }

        public static ChoiceValidationError CreateFromEnum(ErrorLevel level, string description, object value)
        {
            // Uses the runtime type of value, so a null value throws. The choices are all declared
            // members of the enum, sorted by their underlying values; for Sonda.Unit the tests
            // expect Lambda, then Afr.
            return new ChoiceValidationError(level, description, value, Enum.GetValues(value.GetType()));
        }
    }
}
