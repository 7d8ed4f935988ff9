/// <summary>
/// How far a start-up stage of the module has come.
/// </summary>
internal static class Progress
{
    internal enum State
    {
        Idle,
        Started,
        Completed
    }
}
