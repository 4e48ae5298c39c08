namespace DalteTor.Net.BaseTypes
{
    /// <summary>
    /// The generator as its streams see it: the client id they add and remove gestures for.
    /// </summary>
    public interface IGenerator
    {
        int ClientID { get; }
    }
}
