/*
 * EvaluationResult uses -1, 0 and 1, with ConfiguredFail and Success aliasing False and True;
 * ICheck adds a boolean Check.
 */
namespace GalvoMex.Expressions
{
    public enum EvaluationResult
    {
        InvalidExpression = -1,
        False = 0,
        True = 1,
        ConfiguredFail = False,
        Success = True
    }

    public interface ICheck 
        : IExpression
    {
        bool Check();
    }
}
