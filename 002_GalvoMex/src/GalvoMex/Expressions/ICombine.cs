/*
 * Expression contract that merges two boolean values into one boolean result.
 */
namespace GalvoMex.Expressions
{
    public interface ICombine
        : IExpression
    {
        bool Combine(bool value1, bool value2);
    }
}
