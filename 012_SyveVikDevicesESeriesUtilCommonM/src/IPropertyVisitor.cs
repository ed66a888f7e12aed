/*
 * Declares one generic callback that receives a named value of any type.
 */
namespace SyveVik.Devices.ESeries.Util.CommonMessages
{
    public interface IPropertyVisitor
    {
        void OnProperty<T>(string key, T value);
    }
}
