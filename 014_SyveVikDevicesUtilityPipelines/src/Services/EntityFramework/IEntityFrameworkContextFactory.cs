/*
 * Creates a new entity framework context for items of type T.
 */
namespace SyveVik.Devices.Utility.Pipelines.Services.EntityFramework
{
    public interface IEntityFrameworkContextFactory<in T>
    {
        IEntityFrameworkContext<T> CreateContext();
    }
}
