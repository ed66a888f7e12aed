/*
 * Abstract contract for starting a phone call or an email with an optional subject.
 */
namespace Pelvario.DeviceInstaller.UI.Services
{
    public abstract class Communications
    {
        public abstract void Dial(string phoneNumber);

        public abstract void Email(string emailAddress, string subject = null);
    }
}
