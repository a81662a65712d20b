namespace MeadeDriver.Tests
{
    using ASCOM.UniversalMeade;
    using Xunit;

    public class RawCommandTests
    {
        [Fact]
        public void RepliesComeBackWithoutTheirHash()
        {
            using (new MountLink())
            {
                Assert.True(SerialComm.CommandBool(":Sr12:34:56#"));
                Assert.Equal("12:34:56", SerialComm.CommandString(":Gr#"));
            }
        }

        [Fact]
        public void CommandBoolIsFalseForAReplyOtherThanOne()
        {
            using (new MountLink())
            {
                Assert.False(SerialComm.CommandBool(":Sd+95 00:00#"));
                Assert.Equal((byte)'0', SerialComm.CommandByte(":Sd+95 00:00#"));
            }
        }
    }
}
