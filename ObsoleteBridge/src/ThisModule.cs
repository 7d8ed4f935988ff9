/// <summary>
/// Names this module for typeof, so its handle can resolve method tokens.
/// </summary>
internal class ThisModule
{
}
