using Talnobex.Iso.Model.Base.Crypt;
using Xunit;

namespace Talnobex.Iso.Setup.Tools.Tests
{
    public class BexKeyTests
    {
        [Fact]
        public void ToStringShowsTheKeyAsANumberInBase11()
        {
            Assert.Equal("BCAJK [17412]", new BexKey("BCAJK").ToString());
            Assert.Equal("BZ [11]", new BexKey("BZ").ToString());
        }
    }
}
