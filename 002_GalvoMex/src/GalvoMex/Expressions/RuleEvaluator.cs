/*
 * Evaluates a postfix sequence of expressions to a pass/fail result. ExpressionTree keeps the
 * expressions in the order they were added. Evaluate walks them in that order: each ICheck pushes
 * its boolean onto a stack, and each ICombine pops two values and pushes the combined one.
 * Operator is the And/Or combiner. A null or empty tree yields the caller's default, and any
 * exception during evaluation is passed to ExceptionHandler and reported as InvalidExpression.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalvoMex.Expressions
{
    public static class RuleEvaluator
    {
        public struct Operator : ICombine, IExpression
        {
            /// <summary>
            /// Each access builds a new instance, but equality compares only Action, so
            /// Operator.And == Operator.And is true.
            /// </summary>
            public static Operator And { get { return new Operator(AndOr.And); } }
            public static Operator Or { get { return new Operator(AndOr.Or); } }

            public AndOr Action { get; private set; }

            private Operator(AndOr what)
                : this()
            {
                Action = what;
            }

            public bool Combine(bool value1, bool value2)
            {
                switch (Action)
                {
                    case AndOr.And:
                        return value1 & value2;
                    case AndOr.Or:
                        return value1 | value2;
                    default:
                        // Only reached for an AndOr value outside And and Or, such as one cast
                        // from another integer.
                        return true;
                }
            }

            public override bool Equals(object obj)
            {
                bool returnValue;

                if (obj == null || !(obj is Operator))
                    returnValue = false;
                else
                {
                    var compare = (Operator)obj;
                    returnValue = Action.Equals(compare.Action);
                }

                return returnValue;
            }

            public static bool operator ==(Operator operator1, Operator operator2)
            {
                return operator1.Equals(operator2);
            }

            public static bool operator !=(Operator operator1, Operator operator2)
            {
                return !operator1.Equals(operator2);
            }

            public override int GetHashCode()
            {
                var returnValue = 0;

                returnValue = Action.GetHashCode();

                return returnValue;
            }

            public override string ToString()
            {
                var returnValue = string.Empty;

                returnValue = Action.ToString();

                return returnValue;
            }
        }

        public enum AndOr
        {
            And = 0,
            Or = 1
        }

        public class ExpressionTree
        {
            public bool Reusable { get; set; }
            private Queue<IExpression> expressions { get; set; }
            public IEnumerable<IExpression> Expressions
            {
                get
                {
                    // Iterates the queue without dequeuing, so evaluating a tree leaves its
                    // contents intact and it can be evaluated again.
                    foreach (var expression in expressions)
                        yield return expression;
                }
            }

            // needed for the xml serialization
            public ExpressionTree()
                : this(false)
            {

            }

            public ExpressionTree(bool reusable)
            {
                expressions = new Queue<IExpression>();
                Reusable = reusable;
            }

            public void Add(IExpression expression)
            {
                expressions.Enqueue(expression);
            }

            public int Count
            {
                get { return expressions.Count; }
            }
        }

        /// <summary>
        /// Delegates with optimization turned off, so every check in the tree runs.
        /// </summary>
        public static EvaluationResult Evaluate(ExpressionTree rules, bool defaultResult)
        {
            var result = new EvaluationResult();

            result = Evaluate(rules, defaultResult, false);

            return result;
        }

        public static EvaluationResult Evaluate(ExpressionTree rules, bool defaultResult, bool attemptOptimization)
        {
            var result = false;

            try
            {
                // With nothing to evaluate, defaultResult alone decides: true gives Success, false
                // gives ConfiguredFail.
                if (rules == null || rules.Count == 0)
                    return defaultResult ? EvaluationResult.Success : EvaluationResult.ConfiguredFail;

                var values = new Stack<bool>();
                var expressions = rules.Expressions.ToList();

                // reduce the IExpressions into standard operations

                var index = 0;
                while (index < expressions.Count)
                {
                    var expression = expressions[index];

                    // Don't bother processing anything else
                    if (attemptOptimization && GetAllRemainingCombinesAre(expressions, index, AndOr.Or) && values.Count > 0 && values.Peek())
                    {
                        // Every operator still ahead is Or and the top value is true, so that
                        // value can only reach the final result through Or and forces it to true.
                        // The remaining Check calls are skipped. For example, with [A, B, Or, C,
                        // Or] and A true, evaluation stops at B.
                        values.Clear();
                        values.Push(true);
                        break;
                    }
                    else if (attemptOptimization && GetAllRemainingCombinesAre(expressions, index, AndOr.And) && values.Count > 0 && !values.Peek())
                    {
                        // Mirror of the Or case: a false value folded in through And operators
                        // alone can only produce false.
                        values.Clear();
                        values.Push(false);
                        break;
                    }
                    else if (expression is ICombine)
                    {
                        var operation = (ICombine)expression;

                        // Pops the two most recent values; order does not matter for And and Or.
                        // Fewer than two values makes Pop throw, which surfaces as
                        // InvalidExpression.
                        var value1 = values.Pop();
                        var value2 = values.Pop();

                        values.Push(operation.Combine(value1, value2));
                    }
                    else
                    {
                        // Anything that is not an ICombine is treated as an ICheck. If it is
                        // neither, checkable is null and the call below throws, giving
                        // InvalidExpression.
                        var checkable = expression as ICheck;

                        var evaluation = checkable.Check();

                        values.Push(evaluation);
                    }

                    index++;
                }

                // A well-formed sequence leaves exactly one value. [A, B, Or] ends with one value,
                // but [A, B] ends with two and throws here.
                if (!(values.Count == 1))
                    throw new Exception("Invalid number of expression/operations:" + values.Count);

                result = values.Pop();

                if (result)
                    return EvaluationResult.Success;
                else
                    return EvaluationResult.ConfiguredFail;
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
                return EvaluationResult.InvalidExpression;
            }
        }

        // Note: this applies to the current index as well...
        private static bool GetAllRemainingCombinesAre(List<IExpression> expressions, int index, AndOr andOr)
        {
            // Only Operator instances are counted, starting at index. If none remain, both counts
            // are zero and the method returns true for either action.
            var numberOfOperators = expressions.Skip(index).OfType<Operator>().Count();
            var actionCount = expressions.Skip(index).OfType<Operator>().Count(expr => expr.Action == andOr);

            return numberOfOperators == actionCount;
        }
    }
}
