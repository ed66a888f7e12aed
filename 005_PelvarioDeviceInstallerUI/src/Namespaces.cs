// Namespaces that files of this app import, and that hold no type of this app's own.

namespace Pelvario.DeviceInstaller.UI.Constants.Navigation { }
namespace Pelvario.DeviceInstaller.UI.Models.Sensors { }
namespace Pelvario.DeviceInstaller.UI.Models.Subclasses { }
namespace Pelvario.DeviceInstaller.UI.Resources { }
namespace Pelvario.DeviceInstaller.UI.ViewModels.Interfaces { }
namespace Pelvario.DeviceInstaller.UI.ViewModels.Users { }
namespace Pelvario.DeviceInstaller.Core.Extensions { }
namespace Pelvario.DeviceInstaller.Core.NFC.Enumerations.ESeries { }
namespace Pelvario.DeviceInstaller.Core.Constants { }
namespace Pelvario.DeviceInstaller.Core.Enumerations { }
namespace Pelvario.DeviceInstaller.Core.Enumerators { }
namespace Pelvario.DeviceInstaller.Core.Resources { }
namespace Pelvario.DeviceInstaller.UI.Analytics { }
namespace Pelvario.DeviceInstaller.UI.Models.Configuration { }
namespace Pelvario.DeviceInstaller.UI.Models.Menus { }
namespace Pelvario.DeviceInstaller.UI.Models.Operations { }
namespace Pelvario.DeviceInstaller.UI.Pages.Base { }
namespace Pelvario.DeviceInstaller.UI.Pages.Helppages { }
namespace Pelvario.DeviceInstaller.UI.Pages.Workflows { }
namespace Pelvario.DeviceInstaller.UI.ViewModels.Network { }
