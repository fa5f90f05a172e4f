/*
 * Tracks which properties of a state object differ from the last applied snapshot and copies
 * changed values into that snapshot. State is the live object callers edit, and the second
 * constructor argument serves as the applied copy. Each property is named by a lambda such as s =>
 * s.Opacity, read through reflection and compared with object.Equals.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;

namespace MelveNex.Core.Data.State
{
    public class ContentState<T> where T : BaseState
    {
        public T State;

        private readonly T _appliedState;

        /// <summary>
        /// If both arguments are the same object, every property compares equal and no change is
        /// ever reported.
        /// </summary>
        public ContentState(T state, T clone)
        {
            State = state;
            _appliedState = clone;
        }

        /// <summary>
        /// Example: with State.Opacity at 0.5 and the applied value at 1, this returns true and
        /// copies 0.5 across. A second call returns false until State changes again.
        /// </summary>
        public bool SetNewStateFieldValueIfChanged<TField>(Expression<Func<T, TField>> field)
        {
            var isCHanged = IsFieldChanged(field);

            if (!isCHanged) return false;

            SetNewStateFieldValue(field);
            return true;
        }

        private void SetNewStateFieldValue<TField>(Expression<Func<T, TField>> field)
        {
            if (!(field.Body is MemberExpression memberExpression))
            {
                throw new ArgumentException("Expression must be a member expression");
            }

            if (!(memberExpression.Member is PropertyInfo propertyInfo))
            {
                throw new ArgumentException("Expression must be a property expression");
            }

            var stateValue = propertyInfo.GetValue(State);
            propertyInfo.SetValue(_appliedState, stateValue);
        }

        private bool IsFieldChanged<TField>(Expression<Func<T, TField>> field)
        {
            // Only a direct property access works. A field access, or an expression wrapped in a
            // conversion, throws ArgumentException.
            if (!(field.Body is MemberExpression memberExpression))
            {
                throw new ArgumentException("Expression must be a member expression");
            }

            if (!(memberExpression.Member is PropertyInfo propertyInfo))
            {
                throw new ArgumentException("Expression must be a property expression");
            }

            var stateValue = propertyInfo.GetValue(State);
            var appliedStateValue = propertyInfo.GetValue(_appliedState);
            return !Equals(stateValue, appliedStateValue);
        }
    }
}
