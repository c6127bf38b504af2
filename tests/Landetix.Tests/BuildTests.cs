using Xunit;

namespace Landetix.Tests
{
    public class BuildTests
    {
        [Fact]
        public void TheGameAssemblyLoads()
        {
            Assert.Equal("Landetix", System.Reflection.Assembly.Load("Landetix").GetName().Name);
        }
    }
}
