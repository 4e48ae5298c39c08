using System;
using Xunit;

// Engine tests share the stand-in's static state: they run one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection {}

// The start program's log: where a text stands after a position, failing with the whole log when it is missing.
public static class LogAssert
{
	public static int After(string log, string text, int from)
	{
		int i = log.IndexOf(text, from, StringComparison.Ordinal);
		Assert.True(i >= 0, "missing after " + from + ": " + text + "\n" + log);
		return i + text.Length;
	}
}
