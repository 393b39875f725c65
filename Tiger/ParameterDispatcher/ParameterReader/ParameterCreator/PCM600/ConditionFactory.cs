/*
 * Builds a compiled predicate that compares a value of type T with a constant parsed from a
 * string, using one of six comparison operators. Create parses the right operand, maps the
 * operator to an expression type, builds "val operator constant" as an expression tree and
 * compiles it. For example, T int with "<=" and "5" gives a function that returns true for 3 and
 * false for 7.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;

namespace ParameterDispatcher.ParameterReader.ParameterCreator.PCM600
{
    internal static class ConditionFactory<T>
    {
        public static Func<T, bool> Create(string @operator, string valueOfRightOperand)
        {
            ValidateOperator(@operator);

            ParameterExpression paramX = Expression.Parameter(typeof(T), "val");

            T value = Convert(valueOfRightOperand);
            
            var right = Expression.Constant(value, typeof(T));            
            ExpressionType expressionType = GetExpressionType(@operator);
            // For string, only == and != have defined operators. Any other operator makes
            // MakeBinary throw when the debug-only check is compiled out.
            BinaryExpression eq = Expression.MakeBinary(expressionType, paramX, right);
            var lambda = Expression.Lambda(eq, paramX);
            var unbox = lambda.Compile() as Func<T, bool>;
            if (unbox == null) throw new Exception(String.Format("Failed to create the predicate: Could not cast lambda to Func<{0}, bool>", typeof(T)));
            return unbox;
        }

        /// <summary>
        /// Calls to this method are removed unless DEBUG is defined, so release builds skip this
        /// check of string operators.
        /// </summary>
        [Conditional("DEBUG")]
        private static void ValidateOperator(string @operator)
        {
            if (typeof(T) == typeof(string))
            {
                if (@operator != "==" && @operator != "!=")
                {
                    throw new ArgumentException(String.Format("Cannot compare type \"{0}\" with operator \"{1}\".", typeof(T), @operator));
                }
            }
        }

        private static T Convert(string input)
        {
            T convertedValue;
            try
            {
                TypeConverter typeName = TypeDescriptor.GetConverter(typeof(T));
                // Parses with the invariant culture, so "1.5" for double reads as one and a half
                // whatever the machine's locale.
                convertedValue = (T)typeName.ConvertFromInvariantString(input);
            }
            catch(Exception ex)
            {
                // Adds the input string and the target type to the exception's Data and rethrows
                // the original exception.
                ex.Data.Add("Failure", String.Format("Failed to convert string \"{1}\" to {0}.", typeof(T), input));
                throw;
            }
            return convertedValue;
        }
        
        private static ExpressionType GetExpressionType(string comparisonOperator)
        {
            ExpressionType? expressionType = null;
            
            switch(comparisonOperator)
            {
                case "==":
                    expressionType = ExpressionType.Equal;
                    break;
                case "!=":
                    expressionType = ExpressionType.NotEqual;
                    break;
                case ">=":
                    expressionType = ExpressionType.GreaterThanOrEqual;
                    break;
                case ">":
                    expressionType = ExpressionType.GreaterThan;
                    break;
                case "<=":
                    expressionType = ExpressionType.LessThanOrEqual;
                    break;
                case "<":
                    expressionType = ExpressionType.LessThan;
                    break;
            }
            // Any operator string outside the six cases, including null, reaches this throw.
            if (!expressionType.HasValue) throw new Exception(String.Format("Unknown condition operator {0}.", comparisonOperator));
            return expressionType.Value;
        }
    }
}
