/// <summary>
/// Empty sealed class with no members, visible only inside its assembly.
/// </summary>
internal sealed class FieldContainer {
}
