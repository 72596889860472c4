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

        [Fact]
        public void IsValidRefusesAKeyOfAnotherMachine()
        {
            // BCAJK is well-formed, but IsValid also ties the key to this machine, so the key is
            // refused here.
            Assert.False(new BexKey("BCAJK").IsValid());
            // the empty key is 0: refused only while the volume serial is read
            Assert.False(new BexKey("").IsValid());
        }
    }
}
