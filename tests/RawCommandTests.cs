/*
 * Exercises SerialComm's static command helpers against a MountLink. The trailing '#' is stripped
 * from string replies, CommandBool is true only for a reply of '1', and each reply stays paired
 * with its own command when two threads send at once.
 */
namespace MeadeDriver.Tests
{
    using System;
    using System.Threading;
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
                // Declination +95 is out of range, so the reply byte is '0' and CommandBool reads
                // it as false.
                Assert.Equal((byte)'0', SerialComm.CommandByte(":Sd+95 00:00#"));
            }
        }

        [Fact]
        public void CommandsFromTwoThreadsEachGetTheirOwnReply()
        {
            using (new MountLink())
            {
                string otherWrongReply = null;
                // Each thread asks for a different site value, so a reply handed to the wrong
                // thread would show up as a mismatch.
                var other = new Thread(() => otherWrongReply = FirstWrongReply(":Gg#", "+000*00"));
                other.Start();
                string wrongReply = FirstWrongReply(":Gt#", "+45*00");
                other.Join();
                Assert.Null(wrongReply);
                Assert.Null(otherWrongReply);
            }
        }

        /// <summary>
        /// Sends the command 50 times and gives the first reply or failure other than the expected
        /// reply, or null.
        /// </summary>
        private static string FirstWrongReply(string command, string expected)
        {
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    string reply = SerialComm.CommandString(command);
                    if (reply != expected)
                    {
                        return reply;
                    }
                }
                catch (Exception ex)
                {
                    // A failure is returned as its message so that it appears in the Assert.Null
                    // output instead of escaping the background thread.
                    return ex.Message;
                }
            }
            return null;
        }
    }
}
