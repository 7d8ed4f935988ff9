/// <summary>
/// Gives the three steps of native start-up that RunStartupStages checks and advances.
/// </summary>
internal enum __enative_startup_state
{
    uninitialized,
    initializing,
    initialized
}
