namespace Geode.Core.Services
{
    /// <summary>
    /// Gives the ID analytics and error reports are recorded under.
    /// </summary>
    public interface IUserIdProvider
    {
        string GetUserId();
    }
}
