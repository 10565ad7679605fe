/// <summary>
/// Four stage values, numbered explicitly so that Initial (zero) is the default.
/// </summary>
internal enum InternalStage
{
    Initial = 0,
    Running = 1,
    Finished = 2,
    Failed = 3
}
