/*
 * Maps property names of a single INotifyPropertyChanged source to handlers that receive the
 * source. Registering a new name subscribes weakly through PropertyObserverBase and WPF's
 * PropertyChangedEventManager. The base then routes each notification to OnPropertyChanged, or to
 * OnAllPropertiesChanged when no property name is given, and these invoke the stored handlers. The
 * register and remove methods return the observer so that calls can be chained.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;

namespace ALMETO.Core
{
    public class PropertyObserver<TPropertySource> : PropertyObserverBase
        where TPropertySource : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds one handler per property name, so registering the same name again replaces the
        /// earlier handler.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, Action<TPropertySource>> _propertyToHandlerMap;

        public PropertyObserver(TPropertySource propertySource)
            : base(propertySource)
        {
            _propertyToHandlerMap = new System.Collections.Generic.Dictionary<string, Action<TPropertySource>>();
        }

        public PropertyObserver<TPropertySource> RegisterHandler(string propertyName, Action<TPropertySource> handler)
        {
            if (propertyName == null) throw new ArgumentNullException("propertyName");
            if (handler == null) throw new ArgumentNullException("handler");

            // A listener is added only the first time a name is registered, so re-registering
            // replaces the handler without adding a second subscription.
            if (!_propertyToHandlerMap.ContainsKey(propertyName))
            {
                AddListener(propertyName);
            }

            _propertyToHandlerMap[propertyName] = handler;
            return this;
        }


        /// <summary>
        /// With a value-type property such as p =&gt; p.Count, the body is a conversion, which
        /// GetPropertyName unwraps. If no property name can be read, the null name makes
        /// RegisterHandler throw ArgumentNullException.
        /// </summary>
        public PropertyObserver<TPropertySource> RegisterHandler(Expression<Func<TPropertySource, object>> expression, Action<TPropertySource> handler)
        {
            if (expression == null) throw new ArgumentNullException("expression");
            string propertyName = GetPropertyName(expression);
            return RegisterHandler(propertyName, handler);
        }


        public PropertyObserver<TPropertySource> RemoveHandler(string propertyName)
        {
            if (propertyName == null) throw new ArgumentNullException("propertyName");
            // Dictionary.Remove just returns false for an unregistered name, and RemoveListener is
            // still called.
            _propertyToHandlerMap.Remove(propertyName);
            RemoveListener(propertyName);
            return this;
        }

        public PropertyObserver<TPropertySource> RemoveHandler(Expression<Func<TPropertySource, object>> expression)
        {
            if (expression == null) throw new ArgumentNullException("expression");
            string propertyName = GetPropertyName(expression);
            return RemoveHandler(propertyName);
        }

        public void ClearHandlers()
        {
            // The keys are copied first because RemoveHandler changes the dictionary, and changing
            // it while enumerating it directly would throw InvalidOperationException.
            foreach (var propName in _propertyToHandlerMap.Keys.ToArray())
            {
                RemoveHandler(propName);
            }
        }

        /// <summary>
        /// In a Func&lt;T, object&gt; lambda, a value-type property is boxed, so the body is a
        /// Convert UnaryExpression that wraps the member access. A reference-type property gives a
        /// bare MemberExpression. Any other body returns null.
        /// </summary>
        protected string GetPropertyName(Expression<Func<TPropertySource, object>> expression)
        {
            LambdaExpression lambdaExpression = expression;

            MemberExpression memberExpression;
            if (lambdaExpression.Body is UnaryExpression) // For things like value type properties
            {
                UnaryExpression unaryExpression = lambdaExpression.Body as UnaryExpression;
                memberExpression = unaryExpression.Operand as MemberExpression;
            }
            else // For reference types
            {
                memberExpression = lambdaExpression.Body as MemberExpression;
            }

            if (memberExpression != null)
            {
                return (memberExpression.Member as PropertyInfo).Name;
            }

            return default(string);
        }

        /// <summary>
        /// Hides the base method to return the typed source, or default once the source has been
        /// garbage collected.
        /// </summary>
        protected new TPropertySource GetPropertySource()
        {
            object source = base.GetPropertySource();
            if (source != null)
                return (TPropertySource)source;
            return default(TPropertySource);
        }

        /// <summary>
        /// Returns true only when a handler is registered for the name.
        /// </summary>
        protected override bool OnPropertyChanged(string propertyName)
        {
            Action<TPropertySource> handler;
            if (_propertyToHandlerMap.TryGetValue(propertyName, out handler))
            {
                handler(GetPropertySource());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs every handler with the same source, which may be default if the source has been
        /// collected.
        /// </summary>
        protected override bool OnAllPropertiesChanged()
        {
            var propertySource = GetPropertySource();
            foreach (var handler in _propertyToHandlerMap.Values)
            {
                handler(propertySource);
            }
            return true;
        }
    }
}
