/*
 * Portuguese error texts that tests expect to find in RangeValidationError and
 * ChoiceValidationError descriptions.
 */
namespace ALMETO.Core.Resources.Strings
{
    public static class ValidationStrings
    {
        public const string AboveRangeErrorDescription = "O valor está acima do máximo permitido.";
        public const string BelowRangeErrorDescription = "O valor está abaixo do mínimo permitido.";
        public const string InvalidChoiceErrorDescription = "O valor não é uma das opções permitidas.";
    }
}
