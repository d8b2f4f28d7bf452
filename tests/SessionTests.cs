using System.IO;
using TalsaRa;
using Xunit;

public unsafe class SessionTests : ActSession {
	[Fact]
	public void ConnectLogsOnWithTheRightPassword() {
		Assert.False(Module1.IsOpen());
		Assert.True(Connect());
		Assert.True(Module1.IsOpen());
		Assert.True(Module1.FixMemory());
	}
}
