/// <summary>
/// Abstract base whose subclasses each supply a ProviderResult through GetResult.
/// </summary>
internal abstract class ResultProvider {
    public abstract ProviderResult GetResult();

    protected ResultProvider() {
    }
}
