// Namespaces that files of this app import, and that hold no type of this app's own.

namespace Pelvario.DeviceInstaller.UI.Constants.Navigation { }
namespace Pelvario.DeviceInstaller.UI.Models.Sensors { }
namespace Pelvario.DeviceInstaller.UI.Models.Subclasses { }
namespace Pelvario.DeviceInstaller.UI.Resources { }
namespace Pelvario.DeviceInstaller.UI.ViewModels.Interfaces { }
namespace Pelvario.DeviceInstaller.UI.ViewModels.Users { }
namespace Pelvario.DeviceInstaller.Core.Extensions { }
namespace Pelvario.DeviceInstaller.Core.NFC.Enumerations.ESeries { }
