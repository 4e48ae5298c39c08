using Xunit;

// Engine tests share the stand-in's static state: they run one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection {}
