namespace Geode.Core.Model.Input
{
    /// <summary>
    /// Which files the captured files screen lists (CapturedInputDataMessage). No caller chooses
    /// one yet, so it names no values.
    /// </summary>
    public enum FilesToUseForList
    {
    }
}
