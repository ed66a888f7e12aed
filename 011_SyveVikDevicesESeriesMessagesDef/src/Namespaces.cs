// Namespaces that files of this library import, and that hold no type.

namespace SyveVik.Devices.ESeries.Abstractions.MessageHandling { }
