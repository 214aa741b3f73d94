// Stand-in for Prism 4's PropertySupport (no registry here serves Prism): only the member that ModelBase calls.
using System;
using System.Linq.Expressions;

namespace Microsoft.Practices.Prism.ViewModel
{
    public static class PropertySupport
    {
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null) throw new ArgumentNullException("propertyExpression");
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null) throw new ArgumentException("The expression is not a member access.", "propertyExpression");
            return memberExpression.Member.Name;
        }
    }
}
