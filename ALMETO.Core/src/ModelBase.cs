/*
 * Serves as the base for serializable models that raise property change notifications and report
 * validation errors through INotifyDataErrorInfo. Errors are kept per property name in a Prism
 * ErrorsContainer, which is given RaiseErrorsChanged as its callback. That callback runs
 * OnErrorsChanged, which announces a HasErrors change, and then fires the public ErrorsChanged
 * event. Each Validate* helper first clears a property's errors and then stores at most one new
 * error, built by the matching Get*ValidationError method. Those Get* methods can also be called
 * on their own to get an error without storing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ALMETO.Core.Resources.Strings;
using Microsoft.Practices.Prism.ViewModel;
using ValidationHelpers;

namespace ALMETO.Core
{
    [Serializable]
    public class ModelBase : NotificationObject, System.ComponentModel.INotifyDataErrorInfo
    {
        /// <summary>
        /// The container holds a delegate, so it is kept out of binary serialization.
        /// OnDeserialized builds a new one, so an instance has a container whether it came from the
        /// constructor or from deserialization.
        /// </summary>
        [NonSerialized]
        private ErrorsContainer<ValidationError> _errorsContainer;

        public ModelBase()
        {
            // RaiseErrorsChanged is the callback the container is given for reporting error
            // changes.
            ErrorsContainer = new ErrorsContainer<ValidationError>(RaiseErrorsChanged);
        }

        /// <summary>
        /// XmlIgnore keeps the container out of XML serialization. The private setter means only
        /// the constructor and OnDeserialized assign it.
        /// </summary>
        [XmlIgnore]
        public ErrorsContainer<ValidationError> ErrorsContainer
        {
            get { return _errorsContainer; }
            private set { _errorsContainer = value; }
        }

        /// <summary>
        /// The field: target puts NonSerialized on the event's backing delegate field, so
        /// subscribers are not serialized along with the model.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            return ErrorsContainer.GetErrors(propertyName);
        }

        /// <summary>
        /// Resolves the property name from a lambda such as () =&gt; Valor, then looks it up like
        /// the string overload does.
        /// </summary>
        public IEnumerable GetErrors<T>(Expression<Func<T>> propertyExpression)
        {
            var propertyName = PropertySupport.ExtractPropertyName(propertyExpression);
            return GetErrors(propertyName);
        }

        public bool HasErrors
        {
            get
            {
                return ErrorsContainer.HasErrors;
            }
        }

        /// <summary>
        /// OnErrorsChanged runs before external ErrorsChanged handlers, so the HasErrors
        /// notification and any subclass override always come first.
        /// </summary>
        protected void RaiseErrorsChanged(string propertyName)
        {
            var e = new System.ComponentModel.DataErrorsChangedEventArgs(propertyName);
            OnErrorsChanged(e);
            if (ErrorsChanged != null)
                ErrorsChanged(this, e);
        }

        protected virtual void OnErrorsChanged(System.ComponentModel.DataErrorsChangedEventArgs e)
        {
            // HasErrors has no backing field to set, so raising its change here lets bindings
            // re-read it whenever any property's errors change.
            RaisePropertyChanged(() => HasErrors);
        }

        /// <summary>
        /// This is a two-tier check: the hard range is reported at firstLevel and the recommended
        /// range at secondLevel, and only the first failing tier is stored. For example, with
        /// bounds 0..100, recommended bounds 0..80 and a value of 90, the hard check returns null
        /// and the recommended check yields a secondLevel error. With a value of 120, the hard
        /// check fails and the recommended tier is never evaluated.
        /// </summary>
        protected void ValidateRange<T>(Expression<Func<T>> propertyExpression, T value, T minimum, T maximum, T recomendedMinimum, T recomendedMaximum, T def, ErrorLevel firstLevel, ErrorLevel secondLevel) where T : IComparable<T>
        {
            // Clearing first means that a value brought back into range leaves no stale error
            // behind.
            ErrorsContainer.ClearErrors(propertyExpression);
            var errors = GetRangeValidationError(value, minimum, maximum, def, firstLevel) ??
                         GetRangeValidationError(value, recomendedMinimum, recomendedMaximum, def, secondLevel);
            if (errors != null)
            {
                ErrorsContainer.SetErrors(propertyExpression, new Collection<ValidationError> { errors });
            }
        }

        protected void ValidateRange<T>(Expression<Func<T>> propertyExpression, T value, T minimum, T maximum, T def, ErrorLevel level) where T : IComparable<T>
        {
            ErrorsContainer.ClearErrors(propertyExpression);
            var errors = GetRangeValidationError(value, minimum, maximum, def, level);
            if (errors != null)
            {
                ErrorsContainer.SetErrors(propertyExpression, new Collection<ValidationError> { errors });
            }
        }

        /// <summary>
        /// Returns null when the value is within range. Otherwise it returns an error that carries
        /// the level, message, bounds, default and offending value. The message stays null for any
        /// error kind other than the two handled in the switch.
        /// </summary>
        protected RangeValidationError GetRangeValidationError<T>(T value, T minimum, T maximum, T def, ErrorLevel level) where T : IComparable<T>
        {
            var rangeValidation = ValidationFunctions.RangeValidation(value, minimum, maximum);
            if (!rangeValidation.HasErrors) return null;
            string errorDescription = null;
            switch (rangeValidation.RangeErrorKind)
            {
                case RangeValidationErrorKind.AboveMaximum:
                    errorDescription = ValidationStrings.AboveRangeErrorDescription;
                    break;
                case RangeValidationErrorKind.BelowMinimum:
                    errorDescription = ValidationStrings.BelowRangeErrorDescription;
                    break;
            }
            return new RangeValidationError(level, errorDescription, minimum, maximum, def, value);
        }

        protected void ValidateChoice<T>(Expression<Func<T>> propertyExpression, T value, IEnumerable<T> choices, ErrorLevel level) where T : IEquatable<T>
        {
            ErrorsContainer.ClearErrors(propertyExpression);
            var error = GetChoiceValidationError(value, choices, level);
            if (error != null)
            {
                ErrorsContainer.SetErrors(propertyExpression, new Collection<ValidationError> { error });
            }
        }

        /// <summary>
        /// The choices are made into an array only once, and an existing array is reused. The same
        /// array is then passed to the check and stored in the error, so a lazy sequence is
        /// enumerated only once.
        /// </summary>
        protected ChoiceValidationError GetChoiceValidationError<T>(T value, IEnumerable<T> choices, ErrorLevel level) where T : IEquatable<T>
        {
            var choicesArray = choices as T[] ?? choices.ToArray();
            var choiceValidation = ValidationFunctions.ChoiceValidation(value, choicesArray);
            ChoiceValidationError error = null;
            if (choiceValidation.HasErrors)
            {
                error = new ChoiceValidationError(level, ValidationStrings.InvalidChoiceErrorDescription, value, choicesArray);
            }
            return error;
        }

        protected void ValidateEnum<TEnum>(Expression<Func<TEnum>> propertyExpression, TEnum value, ErrorLevel level)
        {
            ErrorsContainer.ClearErrors(propertyExpression);
            var error = GetEnumValidationError(value, level);
            if (error != null)
            {
                ErrorsContainer.SetErrors(propertyExpression, new Collection<ValidationError> { error });
            }
        }

        /// <summary>
        /// When ValidationFunctions flags the value, the error is built from the enum type through
        /// ChoiceValidationError.CreateFromEnum.
        /// </summary>
        protected ValidationError GetEnumValidationError<TEnum>(TEnum value, ErrorLevel level)
        {
            var enumValidation = ValidationFunctions.EnumValidation(value);
            ValidationError error = null;
            if (enumValidation.HasErrors)
            {
                error = ChoiceValidationError.CreateFromEnum(level, ValidationStrings.InvalidChoiceErrorDescription, value);
            }
            return error;
        }

        /// <summary>
        /// Overrides the string overload so that subclasses get the OnPropertyChanged hook after
        /// the base has raised PropertyChanged.
        /// </summary>
        protected override void RaisePropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
        }

        /// <summary>
        /// Deserialization does not run constructors, so without this method ErrorsContainer would
        /// be null and GetErrors or HasErrors would throw.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            ErrorsContainer = new ErrorsContainer<ValidationError>(RaiseErrorsChanged);
        }

        /// <summary>
        /// Adds the error to the property's existing errors instead of replacing them: the current
        /// errors are copied into a new list and the list is stored. The next Validate* call for
        /// that property clears appended errors as well.
        /// </summary>
        public void AppendError(string property, ValidationError error)
        {
            var list = new List<ValidationError>(ErrorsContainer.GetErrors(property)) { error };

            ErrorsContainer.SetErrors(property, list);
        }
    }
}
