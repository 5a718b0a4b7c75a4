namespace GalvoMex.Expressions
{
    public interface IExpression
    {
    }
}
