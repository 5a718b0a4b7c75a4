using System;
using System.Collections.Generic;
using System.Linq;

namespace GalvoMex.Expressions
{
    public static partial class RuleEvaluator
    {
        /// <summary>
        /// Evaluates a set of rules, returning a result of True (1) or False(0). If the function is
        /// asked to optimize, evaluation stops as soon as the remaining rules can no longer change the result.
        /// </summary>
        /// <param name="defaultResult">If there are no rules, this value is returned</param>
        public static EvaluationResult Evaluate(ExpressionTree rules, bool defaultResult)
        {
            // Optimization is off by default, so every expression is evaluated and every check
            // runs.
            return Evaluate(rules, defaultResult, false);
        }

        /// <summary>
        /// Expressions are in postfix order: checks push a result and each combine pops two and
        /// pushes one, so a well-formed tree of n checks has n-1 combines.
        /// </summary>
        public static EvaluationResult Evaluate(ExpressionTree rules, bool defaultResult, bool attemptOptimization)
        {
            // A null or empty tree yields defaultResult without touching the stack.
            bool isDefaultCase = rules == null || rules.Count == 0;

            try
            {
                bool result = defaultResult;

                if (!isDefaultCase)
                {
                    int rulesIndex = 0;
                    Stack<bool> resultStack = new Stack<bool>();
                    List<IExpression> expressions = rules.Expressions.ToList();

                    while (rulesIndex < expressions.Count)
                    {
                        // separate cases for static evaluation and runtime evaluation
                        #region Static Optimization
                        if (attemptOptimization)
                        {
                            // Only combines from the current position on are counted, so a tree
                            // with no combines left counts as all OR (0 == 0) and the top of the
                            // stack alone decides.
                            if (
                                //make sure we are using optimization
                                attemptOptimization
                                //attempt to add that if we are evaluating statically, we can short circuit
                                //this check basically checks to see if all remaining operators are the operator which
                                //we are now on
                                && GetAllRemainingCombinesAre(expressions, rulesIndex, AndOr.Or))
                            {
                                //if we only have combines remaining that are all ORs, and there is already
                                //something in the evaluation stack that is True, we can stop evaluating
                                if (resultStack.Count > 0 && resultStack.Peek())
                                {
                                    // The stack is reduced to the deciding value so the
                                    // single-entry check after the loop still passes; a true top
                                    // under only ORs cannot become false.
                                    resultStack.Clear();
                                    resultStack.Push(true);
                                    break;
                                }
                            }

                            if (
                                //make sure we are using optimization
                                attemptOptimization
                                //attempt to add that if we are evaluating statically, we can short circuit
                                //this check basically checks to see if all remaining operators are the operator which
                                //we are now on
                                && GetAllRemainingCombinesAre(expressions, rulesIndex, AndOr.And))
                            {
                                //if we only have combines remaining that are all ANDs, and there is already
                                //something in the evaluation stack that is False, we can stop evaluating as
                                //the false will skew all remaining comparisons
                                if (resultStack.Count > 0 && resultStack.Peek() == false)
                                {
                                    // A false top under only ANDs cannot become true, so
                                    // evaluation stops with false and any remaining checks are
                                    // never run.
                                    resultStack.Clear();
                                    resultStack.Push(false);
                                    break;
                                }
                            }
                        }

                        #endregion
                        IExpression rule = expressions[rulesIndex];

                        if (rule is ICombine)
                        {
                            ICombine operation = (ICombine)rule;
                            //Perform an operation and put its result onto the evaluation stack
                            bool valueA = resultStack.Pop();
                            bool valueB = resultStack.Pop();
                            resultStack.Push(operation.Combine(valueA, valueB));
                        }
                        else
                        {
                            // An expression that is neither ICombine nor ICheck leaves check null,
                            // so the call below throws and the result is InvalidExpression.
                            ICheck check = rule as ICheck;
                            //Perform a scan and put the results onto the evaluation stack
                            bool result1 = check.Check();
                            resultStack.Push(result1);
                        }

                        rulesIndex++;
                    }

                    // For example, two checks with no combine leave two values, and this rejects
                    // the tree as invalid.
                    if (resultStack.Count != 1)
                        throw new Exception("Expression did not maintain stack invariance.");

                    result = resultStack.Pop();
                }

                return result ? EvaluationResult.True : EvaluationResult.False;
            }
            catch (Exception ex)
            {
                // Any failure, including a malformed tree, is logged and turned into
                // InvalidExpression rather than rethrown.
                ExceptionHandler.HandleException(ex);
                return EvaluationResult.InvalidExpression;
            }
        }

        /// <summary>
        /// True when every Operator from index onward has the given action, including when there
        /// are none.
        /// </summary>
        private static bool GetAllRemainingCombinesAre(List<IExpression> expressions, int index, AndOr andOr)
        {
            // Only Operator instances are counted, so other ICombine types do not block the short
            // circuit.
            int remainingCount = expressions.Skip(index).OfType<Operator>().Count();
            int operatorsValidCount = expressions.Skip(index).OfType<Operator>().Count(expr => expr.Action == andOr);
            return (remainingCount == operatorsValidCount);
        }

        /// <summary>
        /// Combines two results with AND or OR.
        /// </summary>
        public partial struct Operator : ICombine, IExpression
        {
            /// <summary>
            /// The this() call zeroes the struct so the auto-property can be assigned inside the
            /// constructor.
            /// </summary>
            private Operator(AndOr what)
                : this()
            {
                Action = what;
            }

            public AndOr Action
            {
                get;
                private set;
            }

            /// <summary>
            /// A new value is returned on every access; equality compares Action, so separate
            /// instances still compare equal.
            /// </summary>
            public static Operator And
            {
                get { return new Operator(AndOr.And); }
            }

            public static Operator Or
            {
                get { return new Operator(AndOr.Or); }
            }

            public override bool Equals(object obj)
            {
                // A boxed Operator is required, so other ICombine types never equal an Operator.
                if (obj == null || !(obj is Operator)) return false;
                Operator other = (Operator)obj;
                return (Action.Equals(other.Action));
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
                return Action.GetHashCode();
            }

            public override string ToString()
            {
                return Action.ToString();
            }
        }

        public enum AndOr
        {
            And,
            Or
        }

        /// <summary>
        /// Encapsulates a set of rules which define the results of a query or condition, including
        /// the logic which determines how they combine.
        /// </summary>
        public class ExpressionTree
        {
            public bool Reusable { get; set; }

            /// <summary>
            /// A queue keeps expressions in insertion order, which the postfix evaluation depends
            /// on.
            /// </summary>
            private Queue<IExpression> expressions { get; set; }

            /// <summary>
            /// Gets the ordered collection of expressions representing the rules of the set.
            /// </summary>
            public IEnumerable<IExpression> Expressions
            {
                // The iterator reads the live queue, so adding during enumeration makes the
                // enumeration throw.
                get
                {
                    foreach (IExpression expression in expressions)
                    {
                        yield return expression;
                    }
                }
            }

            /// <summary>
            /// Adds a new expression to the end of the set.
            /// </summary>
            public void Add(IExpression expression)
            {
                expressions.Enqueue(expression);
            }

            /// <summary>
            /// Defaults Reusable to false.
            /// </summary>
            public ExpressionTree()
                : this(false)
            {
            }

            /// <summary>
            /// Sets up a ruleset
            /// </summary>
            /// <param name="reusable">The initial value of Reusable.</param>
            public ExpressionTree(bool reusable)
            {
                expressions = new Queue<IExpression>();
                Reusable = reusable;
            }

            /// <summary>
            /// Retrieves the number of expressions in the set.
            /// </summary>
            public int Count
            {
                get { return expressions.Count; }
            }
        }
    }

}
