/*
 * Tests logging on with Open, the error text and error type kept after a failure, appending errors
 * to a log file, and the UTF-8 mode for string arguments. Each test that logs on with wrong
 * details opens the default database again at the end.
 */
using System;
using System.IO;
using Xunit;
using static Caller;

public unsafe class StartTests
{
    /// <summary>
    /// Read collects the message text, and the error type comes back through an int on the stack.
    /// </summary>
    static string LastError(out int iType)
    {
        int* pType = stackalloc int[1];
        string s = Read((b, n) => Module.GetLastACTError(b, n, pType));
        iType = *pType;
        return s;
    }

    [Fact]
    public void OpenLogsOnToTheSampleDatabase()
    {
        Assert.True(Open());
        Assert.True(Module.IsOpen());
        Assert.True(Module.FixMemory());
    }

    [Theory]
    [InlineData(null, "wrong", "Wrong password for user chris")]
    [InlineData("missing.actdb", "secret", "Database file not found")]
    [InlineData(null, null, "Unknown user: nobody")]
    public void FailedOpenIsFalseAndKeepsTheFrameworksMessage(string sDatabase, string sPassword, string sMessage)
    {
        // A null password means user "nobody" with password "x". Otherwise the user is chris.
        Assert.False(Open(sDatabase, sPassword == null ? "nobody" : "chris", sPassword ?? "x"));
        Assert.False(Module.IsOpen());
        Assert.StartsWith(sMessage, LastError(out int iType));
        Assert.Equal(1, iType);
        Assert.True(Open());
    }

    [Fact]
    public void ErrorsAreAppendedToTheErrorLogFile()
    {
        string sLog = Path.GetTempFileName();
        Assert.True(Module.SetErrorLogPath(W(sLog)));
        Assert.False(Open("missing.actdb"));
        Assert.False(Open(null, "chris", "wrong"));
        string[] aLines = File.ReadAllLines(sLog);
        Assert.StartsWith("Database file not found", aLines[0]);
        // Errors are appended in the order they happened, so the first line and the last line come
        // from the two failed opens.
        Assert.StartsWith("Wrong password", aLines[aLines.Length - 1]);
        Assert.True(Open());
    }

    [Fact]
    public void WithUtf8OnStringValuesAreReadAsUtf8Bytes()
    {
        Assert.True(Open());
        Assert.True(Module.AddRecord(T('A')));
        Assert.True(Module.EnableUTF(true));
        byte[] cb = System.Text.Encoding.UTF8.GetBytes("Zo\u00eb\0");
        fixed (byte* p = cb)
            Assert.True(Module.SetStringField(T('A'), W("Name"), (ushort*)p));
        Module.EnableUTF(false);
        Assert.Equal("Zo\u00eb", Str('A', "Name"));
        // Saving with false cancels the new record, so no row is left behind.
        Assert.True(Module.SaveRecord(T('A'), false));
    }

    [Fact]
    public void DllInitAndTermRunTheRuntimes()
    {
        Module.DllEnsureInit();
        Module.DllForceTerm();
    }
}
