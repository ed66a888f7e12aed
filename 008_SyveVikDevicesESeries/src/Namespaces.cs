// Namespaces that files of this library import, and that hold no type.

namespace SyveVik.Devices.Cryptography.Device.CryptoAlgorithms.Aes { }
namespace SyveVik.Devices.ESeries.Abstractions.Connections.Features.Middleware { }
namespace SyveVik.Devices.ESeries.Abstractions.Connections.Features.PipelineApplication { }
namespace SyveVik.Devices.ESeries.Abstractions.CustomConfiguration { }
namespace SyveVik.Devices.ESeries.Abstractions.Messages.Encryption { }
namespace SyveVik.Devices.ESeries.Abstractions.Messages.Status { }
namespace SyveVik.Devices.Utility.Binary { }
