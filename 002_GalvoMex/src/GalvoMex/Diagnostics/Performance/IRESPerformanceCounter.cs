/*
 * Counter contract whose increment and decrement calls each return a long value.
 */
namespace GalvoMex.Diagnostics.Performance
{
    public interface IRESPerformanceCounter
    {
        long Increment();
        long IncrementBy(long value);
        long Decrement();
    }
}
