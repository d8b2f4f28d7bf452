/*
 * Checks Module1's session: which calls create the session object, logging on with a right or
 * wrong password, and which lines reach the main log and the error log.
 */
using System;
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

	[Fact]
	public void SetFlagOrConnectCreatesTheSession() {
		Module1.ObjAct7APIWrapper = null;
		Assert.False(Module1.FixMemory());
		Assert.True(Flag('X', "USEALTLOGIN", true));
		Assert.True(Module1.FixMemory());
		Module1.ObjAct7APIWrapper = null;
		Assert.True(Connect());
		Assert.True(Module1.IsOpen());
	}

	[Fact]
	public void WrongPasswordFailsWithTypeFour() {
		Assert.False(Connect("wrong"));
		Assert.False(Module1.IsOpen());
		Assert.Contains("Invalid user name or password", LastError(out int iType));
		Assert.Equal(4, iType);
	}

	[Fact]
	public void LogAndErrorLogGetTheirLines() {
		string sLog = Path.Combine(m_sFolder, "a.log"), sErr = Path.Combine(m_sFolder, "e.log");
		Assert.True(Module1.SetLogPath(S(sLog)));
		Assert.True(Module1.SetErrorLogPath(S(sErr)));
		// This plain log write reaches only the main log. The failed Connect reaches the error
		// log, whose last line is the text GetLastACTError returns.
		Module1.SellazaLogWrite("later line");
		Assert.False(Connect("wrong"));
		Assert.True(Module1.EnableUTF(true));
		string sText = File.ReadAllText(sLog), sErrText = File.ReadAllText(sErr);
		Assert.Contains("Logging Enabled", sText);
		Assert.Contains("later line", sText);
		Assert.Contains("[ERROR] Exception: SellazaAct7Framework::Connect", sErrText);
		Assert.Contains("Invalid user name or password", sErrText);
		Assert.DoesNotContain("later line", sErrText);
		Assert.EndsWith(LastError(out _) + Environment.NewLine, sErrText);
	}
}
