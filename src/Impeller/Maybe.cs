/*
 * Provides an optional-value struct that holds either one value (Just) or none (Nothing), together
 * with helpers that branch on it. The non-generic Maybe supplies Just with type inference and an
 * untyped Nothing that converts implicitly to any Maybe<T>. The default value of Maybe<T> has
 * hasValue false, so it already counts as Nothing.
 */
using System;
using System.Diagnostics;

namespace Impeller
{
    public struct Maybe
    {
        public static Maybe<T> Just<T>(T value) { return Maybe<T>.Just(value); }
        /// <summary>
        /// Lets code return Maybe.Nothing from a method typed Maybe&lt;T&gt;; the implicit operator
        /// below turns it into Maybe&lt;T&gt;.Nothing.
        /// </summary>
        public static readonly Maybe Nothing = new Maybe();

        public static void Switch<T>(Maybe<T> maybe, Action<T> caseJust, Action caseNothing)
        {
            if (maybe.HasValue) {
                caseJust(maybe.Value);
            } else {
                caseNothing();
            }
        }

        /// <summary>
        /// Does nothing when the maybe is empty.
        /// </summary>
        public static void Switch<T>(Maybe<T> maybe, Action<T> caseJust)
        {
            if (maybe.HasValue) {
                caseJust(maybe.Value);
            }
        }

        public static TResult Switch<T, TResult>(Maybe<T> maybe, Func<T, TResult> caseJust, Func<TResult> caseNothing)
        {
            if (maybe.HasValue) {
                return caseJust(maybe.Value);
            } else {
                return caseNothing();
            }
        }
    }

    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public struct Maybe<T> : IEquatable<Maybe<T>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool hasValue;
        private readonly T value;

        private Maybe(bool hasValue, T value)
        {
            // Zeroing this first allows the HasValue setter to be called, because a struct
            // constructor can't use its members until every field is assigned.
            this = new Maybe<T>();
            HasValue = hasValue;
            this.value = value;
        }
        public bool HasValue { get { return hasValue; } private set { hasValue = value; } }
        /// <summary>
        /// Reading Value on Nothing does not throw; it returns default(T).
        /// </summary>
        public T Value { [DebuggerStepThrough] get { return value; } }
        private string DebuggerDisplay { get { return ToString(); } }
        public static Maybe<T> Nothing { get { return new Maybe<T>(false, default(T)); } }
        public static Maybe<T> Just(T value) { return new Maybe<T>(true, value); }
        /// <summary>
        /// Any T converts to Just, so a null reference becomes Just null, not Nothing.
        /// </summary>
        public static implicit operator Maybe<T>(T value) { return Just(value); }
        public static implicit operator Maybe<T>(Maybe value) { return Nothing; }
        public T Or(T defaultValue) { return HasValue ? Value : defaultValue; }
        /// <summary>
        /// If both are empty, this returns defaultValue.Value, which is default(T).
        /// </summary>
        public T OrValueOf(Maybe<T> defaultValue) { return HasValue ? Value : defaultValue.Value; }
        public bool ValueEquals(T other) { return HasValue && value.Equals(other); }

        public Maybe<TResult> Apply<TResult>(Func<T, TResult> function)
        {
            return HasValue ? Maybe<TResult>.Just(function(Value)) : Maybe<TResult>.Nothing;
        }

        public TResult ApplyOrDefault<TResult>(TResult defaultValue, Func<T, TResult> function)
        {
            return HasValue ? function(Value) : defaultValue;
        }

        public void Act(Action<T> action)
        {
            if (HasValue) action(value);
        }

        public override string ToString()
        {
            return HasValue ? "Just " + Value.ToString() : "Nothing";
        }

        public override bool Equals(object obj)
        {
            if (obj is Maybe<T>) {                
                return this.Equals((Maybe<T>)obj);
            } else {
                return false;
            }  
        }

        public override int GetHashCode()
        {
            // Every Nothing hashes to 0, which matches Equals treating all Nothings as equal.
            return HasValue ? value.GetHashCode() : 0;
        }

        /// <summary>
        /// Equal when both are empty, or when both hold values and those values are equal. A Just
        /// is never equal to a Nothing.
        /// </summary>
        public bool Equals(Maybe<T> other)
        {
            if (!HasValue && !other.HasValue)
                return true;
            else if (HasValue && other.HasValue)
                return value.Equals(other.value);                
            else
                return false;      
        }

        public static bool operator ==(Maybe<T> left, Maybe<T> right) { return left.Equals(right); }
        public static bool operator !=(Maybe<T> left, Maybe<T> right) { return !left.Equals(right); }
    }
}
