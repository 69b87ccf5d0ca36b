using Pannello;
using Xunit;

namespace Tests
{
    public class PannelloTest
    {
        [Fact]
        public void IlCrcSeguiLeDueRegoleDelProtocollo()
        {
            Assert.Equal("<6", Viewer.GetCRC("(mba3ZZ1)"));
            Assert.Equal("<", Viewer.GetCRC("$mba7"));
        }
    }
}
