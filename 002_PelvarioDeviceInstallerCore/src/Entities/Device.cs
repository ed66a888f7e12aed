/*
 * Plain device record whose properties are all virtual, with nullable report and reset dates.
 */
using System;

namespace Pelvario.DeviceInstaller.Core.Entities
{
    public class Device
    {
        public virtual int DeviceId { get; set; }
        public virtual string SerialNumber { get; set; }
        public virtual string Model { get; set; }
        public virtual string AssetName { get; set; }
        public virtual string SoftwareVersion { get; set; }
        public virtual int AccountId { get; set; }
        /// <summary>
        /// Nullable, so a device that has not yet reported can hold null instead of a placeholder
        /// date.
        /// </summary>
        public virtual DateTime? LastReportedIn { get; set; }
        public virtual string Location { get; set; }
        public virtual string Side { get; set; }
        public virtual int AssetId { get; set; }
        public virtual bool NeedsUIRefresh { get; set; }
        public virtual DateTime? LastResetDate { get; set; }
    }
}
