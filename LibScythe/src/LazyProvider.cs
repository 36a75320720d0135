/// <summary>
/// Calls the subclass's CreateValue on the first GetValue and reuses that result; a null result
/// means the next call tries again.
/// </summary>
internal abstract class LazyProvider
{
    private CachedValue cachedValue;

    protected abstract CachedValue CreateValue();

    protected LazyProvider()
    {
    }

    public CachedValue GetValue()
    {
        if (cachedValue == null)
        {
            cachedValue = CreateValue();
        }
        return cachedValue;
    }
}
