/*
 * Calls MainModule's static helpers directly, without a form; Helper is still built so MainModule
 * reads a fresh database made from the schema file, whose master rows the lookups below rely on.
 */
using System;
using BESTTIME_MASTER_for_RINK;
using Xunit;

public class MainModuleTests : IDisposable
{
	private Helper h = new Helper();

	public void Dispose() { h.Dispose(); }

	[Fact]
	public void GetDataStringWritesALiteralPerType()
	{
		Assert.Equal("'O''Neil'", MainModule.GetDataString("O'Neil", typeof(string)));
		// A dashed date becomes an Access #yyyy/MM/dd# literal, which the OleDb layer turns back
		// into a quoted SQLite date.
		Assert.Equal("#2001/02/03#", MainModule.GetDataString("2001-02-03", typeof(DateTime)));
		Assert.Equal("500", MainModule.GetDataString("500", typeof(long)));
	}

	[Fact]
	public void GetDatabaseValueKeepsEmptyAndGivesAComboNamesID()
	{
		Assert.Equal("", MainModule.GetDatabaseValue("", "レーン", false));
		Assert.Equal("2", MainModule.GetDatabaseValue("アウト", "レーン", false));
		Assert.Equal("28.10", MainModule.GetDatabaseValue("28.10", "400", true));
	}

	[Fact]
	public void CheckErrorPassesATimeInsideTheBoundsOnly()
	{
		// An empty string means no error; text, and times on either side of the accepted range for
		// a 400 split, return a message.
		Assert.Equal("", MainModule.CheckError("400", "28.1", true));
		Assert.NotEqual("", MainModule.CheckError("400", "abc", true));
		Assert.NotEqual("", MainModule.CheckError("400", "0.5", true));
		Assert.NotEqual("", MainModule.CheckError("400", "4000", true));
	}

	[Fact]
	public void GetIDfromNameFindsTheMatchingRowOrNothing()
	{
		Assert.Equal("1", MainModule.GetIDfromName("性別マスタ", new[] { "性別" }, new[] { "男" }, new[] { typeof(string) }));
		Assert.Equal("", MainModule.GetIDfromName("性別マスタ", new[] { "性別" }, new[] { "子" }, new[] { typeof(string) }));
	}
}
