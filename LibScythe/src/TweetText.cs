/// <summary>
/// Pairs prefix and body text; given only a body, a fixed prefix is used.
/// </summary>
internal sealed class TweetText
{
    public string Prefix, Body;
    public TweetText(string prefix, string body)
    {
        Prefix = prefix;
        Body = body;
    }

    public TweetText(string body)
        : this("No Name", body)
    {
    }
}
