// Stand-in for Prism 4's ErrorsContainer<T> (no registry here serves Prism): only the members that ModelBase calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Microsoft.Practices.Prism.ViewModel
{
    public class ErrorsContainer<T>
    {
        private readonly Action<string> _raiseErrorsChanged;
        private readonly Dictionary<string, List<T>> _errors = new Dictionary<string, List<T>>();

        public ErrorsContainer(Action<string> raiseErrorsChanged)
        {
            if (raiseErrorsChanged == null) throw new ArgumentNullException("raiseErrorsChanged");
            _raiseErrorsChanged = raiseErrorsChanged;
        }

        public bool HasErrors
        {
            get { return _errors.Count != 0; }
        }

        public IEnumerable<T> GetErrors(string propertyName)
        {
            List<T> errors;
            return _errors.TryGetValue(propertyName ?? string.Empty, out errors) ? errors : new List<T>();
        }

        public void ClearErrors<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            ClearErrors(PropertySupport.ExtractPropertyName(propertyExpression));
        }

        public void ClearErrors(string propertyName)
        {
            SetErrors(propertyName, new List<T>());
        }

        public void SetErrors<TProperty>(Expression<Func<TProperty>> propertyExpression, IEnumerable<T> propertyErrors)
        {
            SetErrors(PropertySupport.ExtractPropertyName(propertyExpression), propertyErrors);
        }

        public void SetErrors(string propertyName, IEnumerable<T> propertyErrors)
        {
            var key = propertyName ?? string.Empty;
            var errors = propertyErrors == null ? new List<T>() : propertyErrors.ToList();
            if (errors.Count == 0)
            {
                if (!_errors.Remove(key)) return;
            }
            else
            {
                _errors[key] = errors;
            }
            // A null name reaches the callback as null in this stub. Prism passes the empty string
            // that the errors are stored under.
            _raiseErrorsChanged(propertyName);
        }
    }
}
