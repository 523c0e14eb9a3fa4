/*
 * Drives the MMC100 controller model without any link. The tests call setState the way a request
 * goes out, then pass the reply body to decodeStageResponse. They check the stages, terminal text,
 * attributes and settings files that result. Discovery answers the Transmit event inline, so each
 * exchange is finished by the time the handler returns. Other tests cover the command reference
 * read from micCommands.xml beside the test binary and the way mcMessage splits commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNOVIA.Controller.MMC100;
using Xunit;

namespace SELNOVIA.Tests
{
    public class ControllerTests
    {
        #region Helpers
        // Feeds one reply the way the program does: setState when the request goes out, then the
        // reply body to decodeStageResponse.
        private static void Reply(mcMMC100 host, int axis, string cmd, string reply, bool visible = false)
        {
            // Order matters: decodeStageResponse gets only the reply body, so the axis and command
            // it is decoded for come from this setState.
            host.setState(axis, cmd, visible);
            host.decodeStageResponse(reply);
        }

        // Runs discovery like the program's query timer: each Transmit becomes an mcMessage and a
        // setState, the listed axes answer, and a result of 2 skips to the end of discovery.
        private static List<string> Discover(mcMMC100 host, int[] answering, out int result)
        {
            var sent = new List<string>();
            // The handler answers at once inside the Transmit call, so an answering axis has its
            // reply decoded before the handler returns.
            host.Transmit += (msg, visible) =>
            {
                sent.Add(msg);
                // Parsing the sent text back gives the axis and command for setState, so the reply
                // that follows is tied to the axis just asked.
                var m = new mcMessage(msg, visible);
                host.setState(Convert.ToInt32(m.Axis), m.Command, m.Visible);
                if (answering.Contains(Convert.ToInt32(m.Axis)))
                    host.decodeStageResponse("#Firmware Version 4.2");
            };
            // Each querySystem call advances discovery one step; 0 and 2 keep the loop going, and
            // any other value is the final result handed out through result.
            do
            {
                result = host.querySystem();
                if (result == 2)
                {
                    // Setting both states to 19 is how this helper ends discovery early; the next
                    // querySystem call then gives the final result.
                    host.DiscoveryState = 19;
                    host.DiscoverySubState = 19;
                }
            } while (result == 0 || result == 2);
            return sent;
        }
        #endregion

        #region Discovery and replies
        [Theory]
        [InlineData(new[] { 1, 3 }, 10, opStates.ACTIVE)]
        [InlineData(new int[0], 3, opStates.INACTIVE)]
        public void DiscoveryAsksEveryAxisAndKeepsThoseThatAnswer(int[] answering, int result, opStates state)
        {
            var host = new mcMMC100();
            List<string> sent = Discover(host, answering, out int last);
            // Every axis 1 to 8 gets VER? once and in order, whatever the answers; only the axes
            // that answered become stages, in axis order.
            Assert.Equal(Enumerable.Range(1, 8).Select(a => a + "VER?"), sent);
            Assert.Equal(answering, host.Stages.Select(s => s.Axis));
            Assert.Equal(result, last);
            Assert.Equal(state, host.OpMode);
            // Both cases leave the mode at NORMAL.
            Assert.Equal(opMode.NORMAL, host.Mode);
        }

        [Fact]
        public void PositionReplyGoesToTheStageOfItsAxis()
        {
            var host = new mcMMC100();
            // Only axes 1 and 3 get stages, so list index 1 holds axis 3; the reply must be
            // matched by axis number, not by list position.
            host.Stages.Add(new mcMMC101(1, host));
            host.Stages.Add(new mcMMC101(3, host));
            host.setState(3, "POS", true);
            // The position reply carries the calculated and encoder positions, separated by a
            // comma.
            host.decodeStageResponse("#1.5,1.49");
            Assert.Equal(1.5, host.Stages[1].PositionTheoretical);
            Assert.Equal(1.49, host.Stages[1].PositionEncoder);
            // The stage for axis 1 keeps its default 0.
            Assert.Equal(0, host.Stages[0].PositionTheoretical);
        }

        [Fact]
        public void RepliesAreDecodedByTheCommandTheyAnswer()
        {
            var host = new mcMMC100();
            host.Stages.Add(new mcMMC101(2, host));
            Reply(host, 2, "VER", "#Firmware Version 4.2");
            Reply(host, 2, "PID", "#2.5,0.1,0.05");
            Reply(host, 2, "ACC", "#20.5");
            Reply(host, 2, "ACC", "#fast");     // unreadable: the value is kept
            mcMMC101 stage = host.Stages[0];
            // The test expects only the version number, without the reply's leading text.
            Assert.Equal("4.2", stage.FirmwareVersion);
            // The PID reply fills kp, ki and kd in the order they are sent.
            Assert.Equal(new[] { 2.5f, 0.1f, 0.05f }, new[] { stage.PIDkp, stage.PIDki, stage.PIDkd });
            Assert.Equal(20.5f, stage.Acceleration);
        }
        #endregion

        #region Terminal and properties
        [Fact]
        public void TerminalTextIsGivenForVisibleRequestsOnly()
        {
            var host = new mcMMC100();
            host.Stages.Add(new mcMMC101(3, host));
            string nl = Environment.NewLine;

            // An ERR reply with two #-separated entries gives one line per entry, each ending in
            // Environment.NewLine.
            host.setState(3, "ERR", true);
            Assert.Equal("Axis #3 E1" + nl + "Axis #3 E2" + nl, host.ActiveStage.PaintTerminal("#E1#E2"));
            host.setState(3, "MOT", true);
            // An empty reply gives the bad-response text with no line ending.
            Assert.Equal("Axis #3 ? Bad Response", host.ActiveStage.PaintTerminal(""));
            host.setState(3, "POS", true);
            // The POS text joins its two lines with a bare line feed, unlike the ERR text.
            Assert.Equal("Axis #3 Calculated Position: 1.5\nAxis #3 Encoder Position: 1.49", host.ActiveStage.PaintTerminal("#1.5,1.49"));
            host.setState(3, "DBD", true);
            Assert.Equal("Axis #3 DeadBand: Encoder Count: 5 TimeOut: 0.1", host.ActiveStage.PaintTerminal("#5,0.1"));
            host.setState(3, "ENC", true);
            Assert.Equal("Axis #3 Encoder Resolution: 0.05 um", host.ActiveStage.PaintTerminal("#0.05"));
            // A request set up with visible false yields an empty string, even for a well-formed
            // reply.
            host.setState(3, "VER", false);
            Assert.Equal("", host.ActiveStage.PaintTerminal("#Firmware Version 4.2"));
        }

        [Theory]
        [InlineData(true, "mm/s")]
        [InlineData(false, "Deg/s")]
        public void StagePropertiesUseLinearOrAngularUnits(bool isLinear, string velocityUnits)
        {
            var host = new mcMMC100();
            // An EncoderPolarity of 1 is expected to read "Reverse Mode " with its trailing space.
            var stage = new mcMMC101(1, host) { TravelVelocity = 12.5f, EncoderPolarity = 1 };
            stage.updateAttributes(isLinear);
            stage.updateAttributes(isLinear);   // rebuilt, not appended
            Assert.Equal(18, stage.DeviceAttributes.Count);
            // The velocity text is the float's default string, a space and the unit that isLinear
            // selects.
            Assert.Equal(12.5f + " " + velocityUnits, stage.DeviceAttributes.Single(a => a.Name == "Travel Velocity").Value);
            Assert.Equal("Reverse Mode ", stage.DeviceAttributes.Single(a => a.Name == "Encoder Polarity").Value);
        }
        #endregion

        #region Settings file
        [Fact]
        public void StageSettingsAreSavedAndLoadedIntoTheActiveStage()
        {
            string file = Path.GetTempFileName();
            var saved = new mcMMC100();
            saved.Stages.Add(new mcMMC101(1, saved) { Acceleration = 20.5f, PIDkp = 2.5f, SoftLimitNegative = -10, MotorOn = 1 });
            saved.SerializeActiveStageToFile(file);

            var loaded = new mcMMC100();
            // The loading host's only stage is axis 4, so loading goes into a stage on a different
            // axis than the one saved.
            loaded.Stages.Add(new mcMMC101(4, loaded));
            loaded.DeserializeFileToActiveStage(file);
            // Deleted right after loading, so a failing assert below leaves no temp file behind.
            File.Delete(file);

            mcMMC101 stage = loaded.ActiveStage;
            // Axis 4 stays while the saved values come in, so loading replaces the settings but
            // not the active stage's axis.
            Assert.Equal(4, stage.Axis);
            Assert.Equal(new[] { 20.5f, 2.5f, -10f }, new[] { stage.Acceleration, stage.PIDkp, stage.SoftLimitNegative });
            Assert.Equal(1, stage.MotorOn);
        }
        #endregion

        #region Command reference
        [Fact]
        public void ShippedCommandReferenceAndTypedHistory()
        {
            // micCommands.xml must be copied next to the test assembly, because it is read from
            // the base directory.
            var inst = new mcInstruction(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "micCommands.xml"));
            foreach (string cmd in new[] { "POS", "VER", "MOT", "STA" })
                Assert.Equal(cmd, inst.getCommand(cmd).Cmd);
            // Lookup is case-sensitive: lower-case pos finds nothing.
            Assert.Null(inst.getCommand("pos"));

            inst.updateHistory("1VER?");
            inst.updateHistory("1POS?");
            inst.updateHistory("1VER?");
            // The repeated 1VER? adds no second entry.
            Assert.Equal(new[] { "1VER?", "1POS?" }, inst.History);
        }
        #endregion

        #region Command messages
        [Fact]
        public void TypedCommandIsSplitIntoAxisCommandAndData()
        {
            // A typed line splits into an optional % prefix, the axis digits, a three-letter
            // command and the remaining text as data.
            var m = new mcMessage("%12MVA5.0", true);
            Assert.True(m.Valid);
            Assert.Equal(new[] { "%", "12", "MVA", "5.0" }, new[] { m.MMC110PC, m.Axis, m.Command, m.Data });
            // The three-argument form builds the same parts from axis, command and data.
            Assert.True(new mcMessage("2", "POS", "?").Valid);
        }

        [Fact]
        public void MessagesWithoutAxisCommandOrDataAreInvalid()
        {
            Assert.False(new mcMessage("VER?", false).Valid);       // no axis
            Assert.False(new mcMessage("1VE", false).Valid);        // too short for a command
            // A non-numeric axis is rejected.
            Assert.False(new mcMessage("x", "POS", "?").Valid);
            Assert.False(new mcMessage("2", "PO", "?").Valid);
            // A null data part also makes the message invalid.
            Assert.False(new mcMessage("2", "POS", null).Valid);
        }
        #endregion
    }
}
