using System.Collections.Generic;
using SELNOVIA.Controller.MMC100;
using Xunit;

namespace SELNOVIA.Tests
{
    public class ControllerTests
    {
        [Fact]
        public void PositionReplyGoesToTheStageOfItsAxis()
        {
            var host = new mcMMC100();
            host.Stages.Add(new mcMMC101(1, host));
            host.Stages.Add(new mcMMC101(3, host));
            host.setState(3, "POS", true);
            host.decodeStageResponse("#1.5,1.49");
            Assert.Equal(1.5, host.Stages[1].PositionTheoretical);
            Assert.Equal(1.49, host.Stages[1].PositionEncoder);
            Assert.Equal(0, host.Stages[0].PositionTheoretical);
        }
    }
}
