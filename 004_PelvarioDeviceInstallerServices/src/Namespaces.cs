// Namespaces that files of this library import, and that hold no type it can see.

namespace Pelvario.DeviceInstaller.Core.Extensions { }
namespace Pelvario.DeviceInstaller.Core.ViewModels.SubViewModels.Commissioning { }
namespace Pelvario.DeviceInstaller.Services.Clients.REST { }
namespace Pelvario.DeviceInstaller.Services.NFC.Jobs.Extensions { }
namespace SyveVik.Devices.ESeries.Abstractions.IO.Requests.Encoding.Models { }
namespace SyveVik.Devices.ESeries.Abstractions.IO.Responses.Decoding.Models { }
namespace SyveVik.Devices.ESeries.Abstractions.NFC { }
namespace SyveVik.Devices.ESeries.IO.NFC.Tag.ESeries.Abstractions.NFC { }
namespace SyveVik.Devices.ESeries.Messages.Default.Walkers.Mapper { }
namespace SyveVik.Devices.Utility.Abstractions.Collections { }
