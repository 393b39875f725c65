using System;
using ParameterDispatcher.ParameterReader.Typedata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    /// <summary>
    /// Contains condition expression of case.
    /// </summary>
    /// 
    /// <seealso cref="ParameterDispatcher.ParameterReader.Typedata.Interfaces.IConditionExpression" />
    /// <seealso cref="System.IEquatable{IConditionExpression}" />
    internal class ConditionExpression : IConditionExpression, IEquatable<IConditionExpression>
    {
        private string _value;
        /// <summary>
        /// Gets or sets the value of the condition expression.
        /// </summary>
        /// <value>The value of the condition expression.</value>
        public string Value
        {
            get => _value;
            private set => _value = value;
        }

        private string _operator;
        /// <summary>
        /// Gets or sets the operator of the condition expression.
        /// </summary>
        /// <value>
        /// The operator of the condition expression.
        /// </value>
        public string Operator
        {
            get => _operator;
            private set => _operator = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionExpression"/> class.
        /// </summary>
        /// <param name="operator">The condition operator.</param>
        /// <param name="value">The condition expression value.</param>
        /// <exception cref="System.ArgumentNullException">
        /// If <paramref name="operator"/> is null.
        /// <para>- or -</para>
        /// If <paramref name="value"/> is null.
        /// </exception>
        public ConditionExpression(string @operator, string value)
        {
            // Both values are required to be non-null and the setters are private, so the hash
            // always includes both. Empty strings are accepted.
            if (@operator == null)
            {
                throw new ArgumentNullException("operator");
            }

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.Value = value;
            this.Operator = @operator;
        }

        /// <summary>
        /// Equals to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(IConditionExpression other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Only the exact same runtime type can be equal; another IConditionExpression
            // implementation with equal fields is not.
            if(this.GetType() != other.GetType())
            {
                return false;
            }

            // Ordinal, case-sensitive comparison of both strings.
            return this.Operator == other.Operator
                && this.Value == other.Value;
        }

        /// <summary>
        /// Equals to.
        /// </summary>
        /// <param name="obj">The other object.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as IConditionExpression);
        }

        /// <summary>
        /// Hashcode.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Seed 401 and multiplier 953, wrapping on overflow. Example: 401 * 953 = 382153,
                // plus Value's hash, times 953, plus Operator's hash.
                int hash = 401;
                HashIfNotNull(this.Value, ref hash);
                HashIfNotNull(this.Operator, ref hash);
                return hash;
            }
        }

        private static void HashIfNotNull(object item, ref int hash)
        {
            if (item != null)
            {
                unchecked
                {
                    hash = (hash * 953) + item.GetHashCode();
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Example: operator "==" and value "1" give "== 1".
            return string.Format("{0} {1}", this.Operator, this.Value);
        }
    }
}
