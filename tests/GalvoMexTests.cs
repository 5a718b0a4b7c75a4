using Xunit;

namespace VDXClient.Tests
{
    public class GalvoMexTests
    {
        [Fact]
        public void Placeholder() { Assert.Equal("#1", ey.acf(1)); }
    }
}
